/*
 * Shows a tk2d sliced sprite as a progress bar. Its width is scaled to a value from 0 to 1,
 * measured against the background width when a background sprite is set, and its colour can be set
 * through the bar sprite.
 */
using UnityEngine;

public class Tk2d_ProgressBar : MonoBehaviour
{
    public tk2dSlicedSprite progressBar;
    public tk2dSlicedSprite backGround;


	protected float mValue = 1f;
    protected Vector2 originDimension;
    protected Vector2 temp;

    public float value { get { return mValue; } set { SetValue(value); } }
    public Color color { get { return progressBar != null ? progressBar.color : Color.white; } set { if (progressBar)progressBar.color = value; } }

    void Start()
    {
        if (progressBar)
        {
            // Keeps the bar's height in temp and takes its full width from the background. A value
            // set before Start runs scales a zero width.
            temp = originDimension = progressBar.dimensions;
            if (backGround)
                originDimension.x = backGround.dimensions.x;
        }
    }

    void SetValue(float v)
    {
        mValue = Mathf.Clamp01(v);
        if (progressBar)
        {
            // Only the width changes. With a 200-wide background, 0.25 gives a 50-wide bar; 1.5 is
            // clamped to 1, and -0.2 is clamped to 0.
            temp.x = originDimension.x * mValue;
            progressBar.dimensions = temp;
        }
    }
}
