// Part of a plain stand-in for the Unity engine: Input reads a state that the host sets each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touchList = new List<Touch>();

        // The host's side.
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        public static void SetTouches(params Touch[] t) { touchList.Clear(); touchList.AddRange(t); }
        public static string inputStringNext = "";
        internal static void EndFrame()
        {
            before.Clear(); before.UnionWith(held);
            inputString = inputStringNext; inputStringNext = "";
        }
        internal static void Clear() { held.Clear(); before.Clear(); axes.Clear(); touchList.Clear(); mousePosition = Vector3.zero; }

        // The game's side.
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown { get { foreach (var k in held) if (!before.Contains(k)) return true; return false; } }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>An axis the host set, else 0.</summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
        public static bool GetButtonDown(string buttonName) => false;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
    }
}
