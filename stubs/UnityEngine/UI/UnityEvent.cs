// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners, called in the order added).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            // A listener that adds or removes listeners changes the next Invoke, not this one.
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }
}
