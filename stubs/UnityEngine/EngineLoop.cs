// Stand-in for Unity's player loop (engine host, not rebuilt): hosts and tests step frames here; keeps the live objects and pending destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<GameObject> objectSet = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static readonly List<MonoBehaviour> invokers = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static float fixedAccumulator;

        /// <summary>Set by Application.Quit; the host stops stepping when it is true.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by scripts during callbacks (logged as Unity does, and kept here for tests).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame: Start, FixedUpdate (per fixed step due), Update, coroutines, Invoke timers, scene loads, LateUpdate, OnPostRender of cameras' scripts, destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();

            RunStarts();

            fixedAccumulator += Time.frameDelta;
            int maxSteps = 1 + (int)(Time.maximumDeltaTime / Math.Max(Time.fixedDeltaTime, 1e-4f));
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && maxSteps-- > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try { CallAll("FixedUpdate"); }
                finally { Time.inFixedStep = false; }
            }

            CallAll("Update");
            Coroutines.Resume();
            foreach (MonoBehaviour mb in invokers.ToArray())
            {
                if (mb.isDestroyed || mb.invokes.Count == 0) { invokers.Remove(mb); continue; }
                mb.RunInvokes();
            }
            SceneManagement.SceneManager.Tick();
            CallAll("LateUpdate");
            Render();
            ProcessDestroys();
        }

        /// <summary>Steps 60 fps frames until at least the given (unscaled) seconds have passed.</summary>
        public static void RunFor(float seconds)
        {
            const float deltaTime = 1f / 60f;
            float end = Time.unscaledTime + seconds - deltaTime * 0.001f;
            while (Time.unscaledTime < end && !QuitRequested) Step(deltaTime);
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy run) and resets time, input, prefs cache, scenes, assets and quit flag.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.isDestroyed && ReferenceEquals(go.transform.parent, null)) Lifecycle.DestroyGameObject(go);
            objects.Clear();
            objectSet.Clear();
            invokers.Clear();
            pendingDestroys.Clear();
            Coroutines.Reset();
            fixedAccumulator = 0f;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            SceneManagement.SceneManager.Reset();
            AssetSource.Reset();
            Application.Reset();
            Screen.Reset();
            Physics.Reset();
            RenderSettings.Reset();
            QuitRequested = false;
            Exceptions.Clear();
        }

        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour, as the player does when the app gains or loses focus.</summary>
        public static void ApplicationFocus(bool focus) => SendToAll("OnApplicationFocus", focus);
        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void ApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);
        /// <summary>Sends OnApplicationQuit to every active behaviour (the host calls it when the run ends).</summary>
        public static void ApplicationQuit() => SendToAll("OnApplicationQuit", null);

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.isDestroyed && mb.isActiveAndEnabled && Messages.Find(mb.GetType(), message, arg == null ? 0 : 1) != null)
                {
                    if (arg == null) Messages.Call(mb, message); else Messages.Call(mb, message, arg);
                }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || !mb.awoken || mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy || DestroyPending(mb)) continue;
                mb.started = true;
                Messages.Call(mb, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy && Messages.Has(mb, message))
                    Messages.Call(mb, message);
        }

        // Nothing is drawn; after each enabled camera "renders", the scripts on its object get OnPostRender, as in Unity.
        static void Render()
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.isDestroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnPostRender"))
                {
                    Camera camera = mb.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled) Messages.Call(mb, "OnPostRender");
                }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                if (pendingDestroys.Count == 0) return;
                Object[] due = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
        }

        // Marked by Destroy for this frame's end: Start no longer runs (as in Unity, e.g. Destroy(this) in Awake).
        static bool DestroyPending(Component c)
        {
            foreach (Object o in pendingDestroys)
                if (ReferenceEquals(o, c) || (o is GameObject g && c.transform.IsChildOf(g.transform))) return true;
            return false;
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!pendingDestroys.Exists(o => ReferenceEquals(o, obj))) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    Lifecycle.DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Lifecycle.DestroyComponent(c);
                    c.gameObject?.components.Remove(c);
                    break;
                default:
                    obj.OnDestroyedByEngine();
                    break;
            }
        }

        internal static void Register(GameObject go) { if (objectSet.Add(go)) objects.Add(go); }
        internal static void Unregister(GameObject go) { if (objectSet.Remove(go)) objects.Remove(go); }
        internal static void Track(MonoBehaviour mb) { if (!invokers.Contains(mb)) invokers.Add(mb); }
        internal static List<GameObject> LiveGameObjects() => new List<GameObject>(objects);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.isDestroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
