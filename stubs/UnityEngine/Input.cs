// Stand-in for Unity's UnityEngine.Input and TouchScreenKeyboard (engine host, not rebuilt): no keys or touches unless a test sets them through the setters below.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public enum KeyCode { Escape = 27, RightArrow = 275, LeftArrow = 276 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), nextDown = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0], next;

        public static Vector3 mousePosition => Vector3.zero;   // there is no mouse
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Test setter: the key is pressed in the next stepped frame.</summary>
        public static void SetKeyDown(KeyCode key) => nextDown.Add(key);
        /// <summary>Test setter: the key is released in the next stepped frame.</summary>
        public static void SetKeyUp(KeyCode key) => nextUp.Add(key);
        /// <summary>Test setter: the touches seen from the next stepped frame on (until set again; pass none to clear).</summary>
        public static void SetTouches(params Touch[] touches) => next = touches ?? new Touch[0];

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(nextDown);
            nextDown.Clear();
            up.Clear();
            up.UnionWith(nextUp);
            nextUp.Clear();
            if (next != null) { current = next; next = null; }
        }

        internal static void Reset()
        {
            down.Clear(); nextDown.Clear(); up.Clear(); nextUp.Clear();
            current = new Touch[0]; next = null;
        }
    }

    public static class TouchScreenKeyboard
    {
        // No on-screen keyboard is ever shown.
        public static bool visible => false;
    }
}
