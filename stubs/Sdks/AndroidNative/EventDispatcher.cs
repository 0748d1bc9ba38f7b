// Stand-in for UnionAssets' event dispatcher base (UnionAssets.FLE.EventDispatcher) of Stan's Android Native popups.
// No code in the game adds a listener, so a dispatch is only logged.
using UnityEngine;

namespace UnionAssets.FLE
{
    public class EventDispatcher : MonoBehaviour
    {
        public void dispatch(string eventName)
        {
            dispatch(eventName, null);
        }

        public void dispatch(string eventName, object data)
        {
            Debug.Log("[androidnative] " + name + " dispatch " + eventName + (data == null ? string.Empty : " " + data));
        }
    }
}
