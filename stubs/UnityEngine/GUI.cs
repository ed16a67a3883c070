// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): keeps styles, draws nothing;
// no button is ever clicked and text fields keep the text they are given.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds no edges, unlike Unity's RectOffset with left, right, top and bottom.
    /// </summary>
    public class RectOffset
    {
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public int fontSize;
        public bool wordWrap;
    }

    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();

        /// <summary>The skin's style of that name, made on first use and kept.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            // An unknown name makes and keeps a new empty style here; Unity's skin has a fixed set
            // of styles.
            if (!m_styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle();
                m_styles[styleName] = style;
            }
            return style;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return false;
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            return text;
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Width, Height and MinHeight drop their value, where Unity's options carry it.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption();
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        /// <summary>
        /// Never calls func, so the window's contents never run; Unity calls it to draw the window.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return screenRect;
        }
    }
}
