// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): keeps the skin, the
// styles and the layout groups that are open, draws nothing. No pointer is ever over it, so no button is pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; fontSize = other.fontSize; name = other.name;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
    }

    public static class GUI
    {
        /// <summary>
        /// Here the skin can be read or set outside OnGUI and a null assignment stays null, whereas
        /// Unity allows access only during OnGUI and replaces null with its default skin.
        /// </summary>
        public static GUISkin skin { get; set; } = new GUISkin();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUILayout
    {
        // The groups (area, horizontal, scroll view) that are open, innermost last.
        private static readonly Stack<string> Groups = new Stack<string>();
        internal static int controls;

        private static void Open(string group) { Groups.Push(group); }
        private static void Close(string group)
        {
            if (Groups.Count == 0 || Groups.Peek() != group) { Debug.LogError("GUILayout: End" + group + " without a matching Begin" + group); return; }
            Groups.Pop();
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }

        public static void BeginArea(Rect screenRect) { Open("Area"); }
        public static void EndArea() { Close("Area"); }
        /// <summary>
        /// The options are ignored, and no size is taken from them, while Unity uses them to size
        /// the group.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { Open("Horizontal"); }
        public static void EndHorizontal() { Close("Horizontal"); }

        // The view does not scroll on its own: the position comes back as it went in.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            Open("ScrollView");
            return scrollPosition;
        }
        public static void EndScrollView() { Close("ScrollView"); }

        /// <summary>
        /// Only the control count changes; Unity leaves a gap of that many pixels in the layout.
        /// </summary>
        public static void Space(float pixels) { controls++; }
        public static void Box(string text, params GUILayoutOption[] options) { controls++; }
        public static void Box(Texture image, params GUILayoutOption[] options) { controls++; }

        public static bool Button(string text, params GUILayoutOption[] options) { controls++; return false; }
    }
}
