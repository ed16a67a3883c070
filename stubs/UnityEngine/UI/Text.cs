// Stand-in for Unity UI's Text: keeps its text; draws nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = string.Empty;
    }
}
