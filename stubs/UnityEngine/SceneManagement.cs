// Stand-in for Unity's UnityEngine.SceneManagement and AsyncOperation (engine host, not rebuilt): scenes are empty and named; loading one destroys the old scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;       // scene loads: what activation does
        bool activationAllowed = true;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get => activationAllowed; set => activationAllowed = value; }
        public event Action<AsyncOperation> completed;

        internal static AsyncOperation Finished() => new AsyncOperation { progress = 1f, isDone = true };

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal string sceneName;

        public string name => sceneName;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        const string DefaultScene = "Untitled";
        static int nextHandle = 1;
        static Scene active = Make(DefaultScene);
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static Scene Make(string name) => new Scene { handle = ++nextHandle, sceneName = name };

        public static Scene GetActiveScene() => active;

        /// <summary>Host/test entry: names the scene the player starts in (no events, no objects destroyed).</summary>
        public static void SetInitialScene(string name) => active = Make(name);

        /// <summary>Loads at once (Unity finishes it at the next frame; only hosts and tests call this, before stepping).</summary>
        public static void LoadScene(string sceneName) => Activate(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.activate = () => Activate(sceneName, mode);
            loads.Add(op);
            return op;
        }

        // Called once a frame: loads advance to 0.9, then activate when allowed (one at a time, in order).
        internal static void Tick()
        {
            if (loads.Count == 0) return;
            AsyncOperation op = loads[0];
            if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.45f); return; }
            if (!op.allowSceneActivation) return;
            loads.RemoveAt(0);
            op.activate();
            op.Complete();
        }

        static void Activate(string sceneName, LoadSceneMode mode)
        {
            Scene old = active;
            Scene next = Make(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                    if (!go.isDestroyed && go.transform.parent == null && !go.dontDestroyOnLoad) EngineLoop.DestroyNow(go);
                active = next;
                sceneUnloaded?.Invoke(old);
                activeSceneChanged?.Invoke(old, next);
            }
        }

        internal static void Reset()
        {
            loads.Clear();
            active = Make(DefaultScene);
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
