// Stand-in for Unity's script lifecycle dispatch (engine host, not rebuilt): Awake/OnEnable/OnDisable/OnDestroy and message lookup by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static void CollectTree(GameObject root, List<GameObject> list)
        {
            list.Add(root);
            foreach (Transform t in root.transform.children.ToArray()) CollectTree(t.gameObject, list);
        }

        internal static List<(GameObject, bool)> Snapshot(GameObject root)
        {
            var all = new List<GameObject>();
            CollectTree(root, all);
            var l = new List<(GameObject, bool)>(all.Count);
            foreach (GameObject g in all) l.Add((g, g.activeInHierarchy));
            return l;
        }

        internal static void ApplyActivation(List<(GameObject, bool)> before)
        {
            foreach (var (g, was) in before)
            {
                if (g.isDestroyed) continue;
                bool now = g.activeInHierarchy;
                if (now == was) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (c.isDestroyed) continue;
                    if (now) { if (g.activeInHierarchy) Activate(c); }
                    else Deactivate(c);
                }
            }
        }

        // The object became active (or the component was added to an active object): Awake once, then OnEnable.
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.isDestroyed && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnableCalled) return;
            b.onEnableCalled = true;
            if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
        }

        // Tear down a component: OnDisable if enabled, OnDestroy if it was ever awake.
        internal static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (c.awoken) Messages.Call(c, "OnDestroy");
                mb.CancelInvoke();
            }
            c.isDestroyed = true;
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed) return;
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b) Disable(b);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                g.isDestroyed = true;
                EngineLoop.Unregister(g);
            }
            Transform p = go.transform.parent;
            if (!ReferenceEquals(p, null)) p.children.Remove(go.transform);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Finds a method by name on the type or its bases (private ones too, as Unity does) with args parameters, else one with none.
        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo zero = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args) { found = m; break; }
                    if (n == 0) zero = m;
                }
                if (found == null) found = zero;
            }
            cache[key] = found;
            return found;
        }

        internal static bool Has(Object target, string name) => Find(target.GetType(), name, 0) != null;

        internal static object Call(Object target, string name) => Invoke(target, Find(target.GetType(), name, 0), null);

        internal static object Call(Object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            return Invoke(target, m, m != null && m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                object r = m.Invoke(target, args);
                // Only a Start method that returns an IEnumerator is run as a coroutine here;
                // Unity also runs other messages that return one, such as the collision callbacks,
                // as coroutines.
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb && m.Name == "Start")
                    mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex, target);
            }
            return null;
        }
    }
}
