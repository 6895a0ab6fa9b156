// Stand-in for Unity's UnityEngine.Events (engine host, not rebuilt): UnityEvent with runtime listeners and UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> runtimeListeners;
        List<Delegate> listeners => runtimeListeners ??= new List<Delegate>();

        internal void Add(Delegate d) { if (d != null) listeners.Add(d); }
        public void RemoveAllListeners() => listeners.Clear();

        // Calls each listener in the order added (a snapshot, so listeners may change the list).
        internal void Raise(Action<Delegate> call)
        {
            foreach (Delegate d in listeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }
}
