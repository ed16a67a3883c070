// Stand-in for NGUI's UILabel and NGUIText: keep the text and style set on them; draw nothing.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    /// <summary>
    /// This project's NGUI gives every label one font, set by SetAllUILabelFont.
    /// </summary>
    public static Font uniformFont;

    public string text = "";
    public int fontSize = 16;
    public FontStyle fontStyle = FontStyle.Normal;
    public Font trueTypeFont;
    public Color effectColor = Color.black;
    public int spacingX = 0;
    public int spacingY = 0;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Overflow overflowMethod = Overflow.ShrinkContent;

    /// <summary>
    /// Loads the font from Resources and gives it to the labels that exist and to those made later.
    /// </summary>
    public static void SetAllUILabelFont(string path)
    {
        uniformFont = Resources.Load<Font>(path);
        UILabel[] labels = Object.FindObjectsOfType<UILabel>();
        for (int i = 0; i < labels.Length; ++i)
        {
            labels[i].trueTypeFont = uniformFont;
        }
    }

    protected virtual void Awake()
    {
        if (uniformFont != null)
        {
            trueTypeFont = uniformFont;
        }
    }

    /// <summary>
    /// Nothing is drawn, so there are no glyphs to lay out.
    /// </summary>
    public void ProcessText()
    {
    }
}

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    public static Font dynamicFont;

    /// <summary>
    /// Nothing is drawn, so no glyphs are put into a font texture.
    /// </summary>
    public static void Prepare(string text)
    {
    }
}
