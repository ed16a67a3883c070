// Stand-in for Unity's TextMesh and fonts: keeps the values set on them; draws no text.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }

    public enum FontStyle
    {
        Normal = 0
    }

    public class Font : Object
    {
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public float offsetZ;
        public float characterSize = 1f;
        public TextAnchor anchor = TextAnchor.UpperLeft;
    }
}
