// Stand-in for Unity's UnityEngine.ScriptableObject (engine host, not rebuilt): data objects made by CreateInstance (Awake and OnEnable run).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Construct(type);
            if (so == null) return null;
            so.Start();
            return so;
        }

        // The object without its Awake/OnEnable (callers fill fields first, as Unity's loader does).
        internal static ScriptableObject Construct(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because there is no script with that name.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        internal void Start()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal override void OnDestroyedByEngine()
        {
            if (isDestroyed) return;
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
            isDestroyed = true;
        }
    }
}
