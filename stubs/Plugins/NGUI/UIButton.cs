// Stand-in for NGUI's UIWidgetContainer, UIButtonColor, UIButton and UIButtonScale: keep their values; a click (the OnClick message) calls onClick.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected Color mDefaultColor = Color.white;
    protected bool mInitDone = false;

    /// <summary>
    /// The colour of the target widget when the button is neither hovered, pressed nor disabled.
    /// </summary>
    public Color defaultColor
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone)
            {
                OnInit();
            }
            mDefaultColor = value;
        }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        if (widget != null)
        {
            mDefaultColor = widget.color;
        }
    }

    /// <summary>
    /// Gives the target widget the colour for the current state (default, or disabled).
    /// </summary>
    public virtual void UpdateColor(bool instant)
    {
        if (!mInitDone)
        {
            OnInit();
        }
        UIWidget widget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (widget != null)
        {
            widget.color = StateColor();
        }
    }

    protected virtual Color StateColor()
    {
        return mDefaultColor;
    }

    /// <summary>
    /// Takes the target widget's present colour as the default colour again.
    /// </summary>
    public void ResetDefaultColor()
    {
        mInitDone = false;
        OnInit();
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>
    /// The button whose onClick is running.
    /// </summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    /// <summary>
    /// This project's NGUI greys a button out with it, while it stays clickable.
    /// </summary>
    public bool disabled;

    bool mIsEnabled = true;

    /// <summary>
    /// A disabled button ignores clicks and shows its disabled colour.
    /// </summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled != value)
            {
                mIsEnabled = value;
                UpdateColor(true);
            }
        }
    }

    protected override Color StateColor()
    {
        return isEnabled ? mDefaultColor : disabledColor;
    }

    /// <summary>
    /// Sent by a click on the button's collider; runs onClick with current set to this button.
    /// </summary>
    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

public class UIButtonScale : MonoBehaviour
{
}
