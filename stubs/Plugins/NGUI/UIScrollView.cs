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

    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    /// <summary>
    /// Scrolls to the fraction (0 to 1) of the content on each axis; only the scroll bars show it,
    /// as nothing is drawn.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (updateScrollbars)
        {
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.value = x;
            }
            if (verticalScrollBar != null)
            {
                verticalScrollBar.value = y;
            }
        }
    }

    /// <summary>
    /// Scrolls back to the start of the content.
    /// </summary>
    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, true);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
