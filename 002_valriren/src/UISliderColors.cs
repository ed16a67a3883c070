/*
 * Tints a sprite along a gradient of colours by the value of the progress bar on this object,
 * every frame, and keeps the sprite's own alpha.
 */
using UnityEngine;

/// <summary>
/// Example script showing how to adjust the color of a widget based on the value of a UI slider.
/// </summary>

[AddComponentMenu("NGUI/Examples/Slider Colors")]
[RequireComponent(typeof(UIProgressBar))]
public class UISliderColors : MonoBehaviour
{
    public UISprite sprite;
    public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };

    UIProgressBar mBar;

    void Start()
    {
        mBar = GetComponent<UIProgressBar>();
        Update();
    }

    void Update()
    {
        if (sprite == null || colors.Length == 0) return;
        float val = mBar.value;
        // Scales the 0..1 value onto the colour segments. With three colours, 0.75 becomes 1.5, so
        // index is 1 and the lerp goes halfway from yellow to green; 1.0 gives index 2, which
        // falls to the last colour.
        val *= (colors.Length - 1);
        int index = Mathf.FloorToInt(val);

        Color color = colors[0];

        if (index >= 0)
        {
            if (index + 1 < colors.Length)
            {
                float f = val - index;
                color = Color.Lerp(colors[index], colors[index + 1], f);
            }
            else if (index < colors.Length)
            {
                color = colors[index];
            }
            else color = colors[colors.Length - 1];
        }

        color.a = sprite.color.a;
        sprite.color = color;
    }
}
