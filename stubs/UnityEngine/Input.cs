// Part of a plain stand-in for the Unity engine: Input reads a state that the host sets each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        // The host's side.
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        /// <summary>
        /// mousePosition changes only here and in Clear, unlike Unity, where it follows the real
        /// pointer each frame.
        /// </summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        internal static void EndFrame()
        {
            before.Clear(); before.UnionWith(held);
        }
        internal static void Clear() { held.Clear(); before.Clear(); mousePosition = Vector3.zero; }

        // The game's side.
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>The host sets no axis and no touch: 0, and no touches.</summary>
        public static float GetAxis(string axisName) => 0;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");
    }
}
