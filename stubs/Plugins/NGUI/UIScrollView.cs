// Stand-in for NGUI's UIScrollView and UIDragScrollView: keep their settings and drag amount; nothing drags by itself.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public Movement movement = Movement.Horizontal;
    public bool disableDragIfFits = false;
    public bool restrictWithinPanel = true;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    Vector2 mDragAmount = Vector2.zero;

    /// <summary>
    /// How far the content is scrolled, 0 to 1 on each axis.
    /// </summary>
    public Vector2 dragAmount
    {
        get { return mDragAmount; }
    }

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
        if (updateScrollbars)
        {
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.value = mDragAmount.x;
            }
            if (verticalScrollBar != null)
            {
                verticalScrollBar.value = mDragAmount.y;
            }
        }
    }

    /// <summary>
    /// Scrolls back to the start of the content.
    /// </summary>
    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, false);
        SetDragAmount(0f, 0f, true);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
