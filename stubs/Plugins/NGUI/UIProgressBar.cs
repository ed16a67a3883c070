// Stand-in for NGUI's UIProgressBar and UISlider: keep the value (0 to 1) and their widgets; draw nothing.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;

    protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}
