// Stand-in for Unity's Android player class com.unity3d.player.UnityPlayer: the current activity and
// UnitySendMessage, the way native code answers the Unity side (GameObject.Find(name).SendMessage(method, arg)).
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            GameObject target = GameObject.Find(gameObjectName);
            if (target == null)
            {
                Debug.Log("[android] UnitySendMessage: no GameObject '" + gameObjectName + "' for " + methodName);
                return;
            }
            target.SendMessage(methodName, message ?? string.Empty);
        }
    }
}
