// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): listeners kept in a list and run by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        protected readonly List<UnityAction> listeners = new List<UnityAction>();

        public void RemoveAllListeners() { listeners.Clear(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        // A copy is run, so listeners added or removed by a listener take effect at the next Invoke, as in Unity.
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}
