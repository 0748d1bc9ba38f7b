// Stand-in for Unity's IMGUI styles and content: GUIStyle, GUIStyleState, GUISkin, GUIContent, GUILayoutOption,
// TextAnchor, Event and EventType. Styles hold their settings; nothing is drawn.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// The skin is built on the first use of GUI.skin and gives nine styles with light grey text,
    /// looked up by their lowercased name. A style copy clones both of its states, so edits to the
    /// copy stay apart from the original.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

    public class Event
    {
        public EventType type { get; set; }

        // Set only while OnGUI runs, as in Unity.
        public static Event current { get; internal set; }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }

        internal GUIStyleState Copy() { return new GUIStyleState { textColor = textColor, background = background }; }
    }

    [Serializable]
    public class GUIContent
    {
        public string text { get; set; } = string.Empty;
        public string tooltip { get; set; } = string.Empty;

        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? string.Empty; }
        public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? string.Empty; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;

        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    [Serializable]
    public class GUIStyle
    {
        const int DefaultFontSize = 13;
        static readonly Regex Tags = new Regex("<[^<>]+>");

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = other.normal.Copy();
            onNormal = other.onNormal.Copy();
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
        }

        // A skin style named in a string, as in GUILayout.BeginVertical("box").
        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

        // Lines the text takes at this width: wrapped at about half a font size per character when wordWrap is on.
        public float CalcHeight(GUIContent content, float width)
        {
            // Unlike Unity, which measures the font's glyphs, the height here is estimated. With
            // fontSize 0 (so 13), a character is 6.5 wide and a line is ceil(15.6)=16 tall, so 40
            // characters wrapped at width 100 take ceil(260/100)=3 lines, giving 48.
            int size = fontSize > 0 ? fontSize : DefaultFontSize;
            float charWidth = size * 0.5f;
            string text = Tags.Replace(content == null ? string.Empty : content.text, string.Empty);
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                int n = 1;
                if (wordWrap && width > charWidth) n = Math.Max(1, (int)Math.Ceiling(line.Length * charWidth / width));
                lines += n;
            }
            return lines * Mathf.Ceil(size * 1.2f);
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = Style(TextAnchor.UpperCenter, false);
        public GUIStyle label { get; } = Style(TextAnchor.UpperLeft, true);
        public GUIStyle textField { get; } = Style(TextAnchor.UpperLeft, false);
        public GUIStyle button { get; } = Style(TextAnchor.MiddleCenter, false);
        public GUIStyle toggle { get; } = Style(TextAnchor.UpperLeft, false);
        public GUIStyle window { get; } = Style(TextAnchor.UpperCenter, false);
        public GUIStyle horizontalScrollbar { get; } = Style(TextAnchor.UpperLeft, false);
        public GUIStyle verticalScrollbar { get; } = Style(TextAnchor.UpperLeft, false);
        public GUIStyle verticalScrollbarThumb { get; } = Style(TextAnchor.UpperLeft, false);

        static GUIStyle Style(TextAnchor alignment, bool wordWrap)
        {
            GUIStyle s = new GUIStyle { alignment = alignment, wordWrap = wordWrap };
            s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            s.onNormal.textColor = s.normal.textColor;
            return s;
        }

        public GUIStyle GetStyle(string styleName)
        {
            switch ((styleName ?? string.Empty).ToLowerInvariant())
            {
                case "box": return box;
                case "label": return label;
                case "textfield": return textField;
                case "button": return button;
                case "toggle": return toggle;
                case "window": return window;
                case "horizontalscrollbar": return horizontalScrollbar;
                case "verticalscrollbar": return verticalScrollbar;
                case "verticalscrollbarthumb": return verticalScrollbarThumb;
            }
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin");
            return new GUIStyle();
        }
    }
}
