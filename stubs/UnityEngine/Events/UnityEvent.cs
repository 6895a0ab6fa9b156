// Stand-in for Unity's UnityEngine.Events (engine host, not rebuilt): UnityEvent with its inspector-saved (persistent) calls and runtime listeners, UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call saved with the event (Unity's persistent listener): the target's public method of that name, without
    // arguments; on a GameObject target, the GameObject's own method or else that of its first component that has one.
    [Serializable]
    class PersistentCall
    {
        [SerializeField] Object m_Target;
        [SerializeField] string m_MethodName;

        internal void Invoke()
        {
            var targets = new List<Object> { m_Target };
            if (m_Target is GameObject go) targets.AddRange(go.GetComponents<Component>());
            Object on = targets.Find(t => t.GetType().GetMethod(m_MethodName, Type.EmptyTypes) != null);
            if (on == null) Debug.LogError("UnityEvent: " + m_Target.name + " has no method " + m_MethodName + "()");
            else on.GetType().GetMethod(m_MethodName, Type.EmptyTypes).Invoke(on, null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> runtimeListeners;
        List<Delegate> listeners => runtimeListeners ??= new List<Delegate>();

        internal void Add(Delegate d) { if (d != null) listeners.Add(d); }
        internal void Remove(Delegate d) => listeners.RemoveAll(l => l.Equals(d));
        public void RemoveAllListeners() => listeners.Clear();

        // Makes the saved calls, then calls each listener in the order added (a snapshot, so listeners may change the list).
        internal void Raise(Action<Delegate> call)
        {
            foreach (PersistentCall p in m_PersistentCalls) p.Invoke();
            foreach (Delegate d in listeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }
}
