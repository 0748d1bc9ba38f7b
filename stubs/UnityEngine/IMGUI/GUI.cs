// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): OnGUI runs once a frame; nothing is drawn, but every
// label, box, button and text field text drawn in a frame is recorded, and the player clicks a button or types into a text
// field through GUIInput. Layout options are taken and ignored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Between frames, Click or Type stores a pending click or text. Begin moves it into the frame,
    /// and the first matching Button or Field spends it. End keeps the frame's recorded labels,
    /// buttons and fields, and the next Click and Type check against them. Every control first
    /// passes through Draw, which throws outside a frame and clears any name set by
    /// SetNextControlName, so that name must come just before its field. Begin and End pairs go on
    /// a stack, and a mismatch is logged, not thrown.
    /// </summary>
    public static class GUIInput
    {
        static List<string> labels = new List<string>(), lastLabels = new List<string>();
        static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        static HashSet<string> fields = new HashSet<string>(), lastFields = new HashSet<string>();
        static readonly Stack<string> groups = new Stack<string>();
        static string pendingClick, click, pendingText, text, nextName;
        static bool inside;
        internal static string focused = string.Empty;

        // Clicks, in the next frame, the IMGUI button or toggle with this label; false if none was drawn last frame.
        public static bool Click(string label)
        {
            if (!lastButtons.Contains(label)) return false;
            pendingClick = label;
            return true;
        }

        // The next frame's focused text field, or else its first one, returns this text; false if none was drawn.
        public static bool Type(string text)
        {
            if (lastFields.Count == 0) return false;
            pendingText = text ?? string.Empty;
            return true;
        }

        public static IEnumerable<string> LastFrameLabels { get { return lastLabels; } }

        internal static void Begin()
        {
            click = pendingClick;
            text = pendingText;
            pendingClick = pendingText = nextName = null;
            labels = new List<string>();
            buttons = new HashSet<string>();
            fields = new HashSet<string>();
            groups.Clear();
            inside = true;
            // Every frame has only a Repaint event, unlike Unity, which also sends OnGUI Layout
            // and input events.
            Event.current = new Event { type = EventType.Repaint };
        }

        internal static void End()
        {
            if (groups.Count > 0) Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
            lastLabels = labels;
            lastButtons = buttons;
            lastFields = fields;
            click = text = null;
            inside = false;
            Event.current = null;
        }

        internal static void Draw(string label)
        {
            if (!inside) throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
            nextName = null;
            if (!string.IsNullOrEmpty(label)) labels.Add(label);
        }

        internal static bool Button(string label)
        {
            Draw(label);
            label = label ?? string.Empty;
            buttons.Add(label);
            if (click != label) return false;
            click = null;
            return true;
        }

        internal static string Field(string value)
        {
            string name = nextName ?? string.Empty;
            Draw(value);
            fields.Add(name);
            bool aimed = focused.Length > 0 && lastFields.Contains(focused) ? name == focused : true;
            if (text == null || !aimed) return value;
            value = text;
            text = null;
            focused = name;
            return value;
        }

        internal static void Name(string name) { nextName = name; }

        internal static void Push(string group)
        {
            Draw(null);
            groups.Push(group);
        }

        internal static void Pop(string group)
        {
            Draw(null);
            if (groups.Count == 0 || groups.Peek() != group)
            {
                Debug.LogError("GUI Error: End" + group + " without a matching Begin" + group + ".");
                return;
            }
            groups.Pop();
        }
    }

    internal static partial class EngineHooks
    {
        static partial void GUIBegin() { GUIInput.Begin(); }
        static partial void GUIEnd() { GUIInput.End(); }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin defaultSkin;

        public static GUISkin skin { get { return defaultSkin ?? (defaultSkin = new GUISkin()); } }
        public static Color contentColor { get; set; } = Color.white;
        /// <summary>
        /// This is only stored. Unlike Unity, it does not set the draw order of different scripts'
        /// OnGUI.
        /// </summary>
        public static int depth { get; set; }

        public static bool Button(Rect position, string text) { return GUIInput.Button(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return GUIInput.Button(text); }
        public static void Label(Rect position, string text) { GUIInput.Draw(text); }
        public static void Box(Rect position, string text) { GUIInput.Draw(text); }
        public static void DrawTexture(Rect position, Texture image) { GUIInput.Draw(null); }
        public static string TextField(Rect position, string text, GUIStyle style) { return GUIInput.Field(text); }

        public static void SetNextControlName(string name) { GUIInput.Name(name); }
        public static string GetNameOfFocusedControl() { return GUIInput.focused; }

        // The scroll position stays inside the part of viewRect that does not fit in position.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            GUIInput.Push("ScrollView");
            float x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
            float y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
            return new Vector2(x, y);
        }

        public static void EndScrollView() { GUIInput.Pop("ScrollView"); }

        // The window's function runs at once, inside the window.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            GUIInput.Draw(text);
            GUIInput.Push("Window");
            func(id);
            GUIInput.Pop("Window");
            return clientRect;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            return Window(id, clientRect, func, text);
        }

        public static void DragWindow() { GUIInput.Draw(null); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }

        public static void BeginArea(Rect screenRect) { GUIInput.Push("Area"); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { GUIInput.Push("Area"); }
        public static void EndArea() { GUIInput.Pop("Area"); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUIInput.Push("Horizontal"); }
        public static void EndHorizontal() { GUIInput.Pop("Horizontal"); }
        public static void BeginVertical(params GUILayoutOption[] options) { GUIInput.Push("Vertical"); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUIInput.Push("Vertical"); }
        public static void EndVertical() { GUIInput.Pop("Vertical"); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // The position comes back unchanged, unlike Unity, where dragging or the scroll wheel
            // moves it.
            GUIInput.Push("ScrollView");
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            GUIInput.Push("ScrollView");
            return scrollPosition;
        }

        public static void EndScrollView() { GUIInput.Pop("ScrollView"); }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIInput.Draw(text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUIInput.Draw(content?.text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIInput.Button(text); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUIInput.Button(content?.text); }

        // Held while the player's click lasts: true in that one frame.
        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIInput.Button(text); }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIInput.Field(text); }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.Button(content?.text) ? !value : value;
        }
    }
}
