// Stand-in for Unity's UnityEngine.Input and TouchScreenKeyboard (engine host, not rebuilt): no keys or touches unless a test sets them through the setters below.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0], next;

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Test setter: the key goes down (and is held) in the next stepped frame.</summary>
        public static void SetKeyDown(KeyCode key) => nextDown.Add(key);
        /// <summary>Test setter: the key is released in the next stepped frame.</summary>
        public static void SetKeyUp(KeyCode key) => nextUp.Add(key);
        /// <summary>Test setter: the touches seen from the next stepped frame on (until set again; pass none to clear).</summary>
        public static void SetTouches(params Touch[] touches) => next = touches ?? new Touch[0];

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in nextDown) { down.Add(k); held.Add(k); }
            foreach (KeyCode k in nextUp) { up.Add(k); held.Remove(k); }
            nextDown.Clear(); nextUp.Clear();
            if (next != null) { current = next; next = null; }
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear();
            current = new Touch[0]; next = null; mousePosition = Vector3.zero;
            TouchScreenKeyboard.SetVisible(false);
        }
    }

    public static class TouchScreenKeyboard
    {
        public static bool visible { get; private set; }
        /// <summary>Test setter: whether the on-screen keyboard is shown.</summary>
        public static void SetVisible(bool value) => visible = value;
    }
}
