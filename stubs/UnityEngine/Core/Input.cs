// Stand-in for Unity's Input: what the player sets for the next frame (mouse, touches, keys). On this Android
// build a pressed mouse also stands as one touch, as a finger on the device does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse, lastMouse, pendingMouse;
        static bool down, wasDown, pendingDown;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static Touch[] pendingTouches, touchesNow = new Touch[0];

        // ---- set by the player for the next frame ----
        public static void SetMouse(Vector3 position, bool pressed) { pendingMouse = position; pendingDown = pressed; }
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
        public static void SetTouches(Touch[] touches) { pendingTouches = touches; }

        internal static void BeginFrame()
        {
            lastMouse = mouse;
            mouse = pendingMouse;
            wasDown = down;
            down = pendingDown;
            keysUp.Clear(); keysDown.Clear();
            foreach (var k in keysHeld) keysUp.Add(k);
            keysHeld.Clear();
            foreach (var k in pendingKeys) { keysHeld.Add(k); keysDown.Add(k); keysUp.Remove(k); }
            pendingKeys.Clear();
            if (pendingTouches != null) { touchesNow = pendingTouches; pendingTouches = null; }
            else if (down || wasDown)
            {
                var phase = down && !wasDown ? TouchPhase.Began : !down ? TouchPhase.Ended : mouse != lastMouse ? TouchPhase.Moved : TouchPhase.Stationary;
                touchesNow = new[] { new Touch { fingerId = 0, position = mouse, rawPosition = mouse, deltaPosition = (Vector2)(mouse - lastMouse), deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase } };
            }
            else touchesNow = new Touch[0];
        }
        internal static void EndFrame() { }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is ever reported here, while Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && down && !wasDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && !down && wasDown;
        public static int touchCount => touchesNow.Length;
        public static Touch[] touches => (Touch[])touchesNow.Clone();
        public static Touch GetTouch(int index) => touchesNow[index];
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool anyKey => keysHeld.Count > 0 || down;
        public static bool anyKeyDown => keysDown.Count > 0 || GetMouseButtonDown(0);
        /// <summary>
        /// A fixed downward vector, not the device's accelerometer reading as in Unity.
        /// </summary>
        public static Vector3 acceleration => new Vector3(0, -1, 0);
        /// <summary>
        /// Every axis reads 0 here, and an axis name that is not set up does not throw as it does
        /// in Unity.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
    }
}
