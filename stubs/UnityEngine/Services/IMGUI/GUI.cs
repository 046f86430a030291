// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent) and the legacy GUITexture: nothing is drawn, the state is kept.
// A button or toggle reports a click only when the host names it in GUI.clickedButton.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class GUIContent
    {
        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            alignment = other.alignment;
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            wordWrap = other.wordWrap;
        }

        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public RectOffset margin { get; set; } = new RectOffset();
        public bool wordWrap { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter, margin = new RectOffset(4, 4, 4, 4) };
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        private static GUISkin _skin;

        static GUI() { EngineHost.Resetting += () => { color = contentColor = backgroundColor = Color.white; _skin = null; clickedButton = null; }; }

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { _skin = value; }
        }

        /// <summary>Stand-in only: the text of the button or toggle the host clicks; the next one drawn with that text takes the click and clears this.</summary>
        public static string clickedButton { get; set; }

        internal static bool TakeClick(string text)
        {
            if (clickedButton == null || clickedButton != text) return false;
            clickedButton = null;
            return true;
        }
    }

    public static class GUILayout
    {
        private static readonly Stack<string> groups = new Stack<string>();

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.TakeClick(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TakeClick(text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TakeClick(text) ? !value : value; }
        /// <summary>
        /// Nothing can drag this slider, so unlike Unity's it never moves. The value only comes
        /// back clamped into the range, and the two ends may be given in either order.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue)); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { groups.Push("Horizontal"); }

        public static void EndHorizontal()
        {
            if (groups.Count == 0) Debug.LogError("EndLayoutGroup: BeginLayoutGroup must be called first.");
            else groups.Pop();
        }

        /// <summary>
        /// The flag is ignored and the option carries no value, unlike Unity's, which records the
        /// expand setting for layout. Nothing is laid out here; ExpandHeight behaves the same way.
        /// </summary>
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }

    /// <summary>Legacy full-screen texture element: its colour, pixel inset and enabled state are kept.</summary>
    public sealed class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
    }
}
