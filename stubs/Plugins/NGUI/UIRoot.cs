// Stand-in for NGUI's UIRoot, UIAnchor and UICamera: keep their settings; no input reaches the UI by itself.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>
    /// The virtual screen height the UI is laid out for: the screen's own (within the limits) when
    /// flexible, else the manual height.
    /// </summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.Flexible)
            {
                return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
            }
            return manualHeight;
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
}

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// The enabled event cameras.
    /// </summary>
    public static List<UICamera> list = new List<UICamera>();

    /// <summary>
    /// The camera of the event being handled.
    /// </summary>
    public static Camera currentCamera;

    public bool useMouse = true;
    public bool useTouch = true;

    /// <summary>
    /// No touch ever reaches the UI, so nothing is under it.
    /// </summary>
    public static bool isOverUI
    {
        get { return false; }
    }

    /// <summary>
    /// The first event camera.
    /// </summary>
    public static UICamera eventHandler
    {
        get { return list.Count > 0 ? list[0] : null; }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera handler = eventHandler;
            return (handler != null) ? handler.GetComponent<Camera>() : null;
        }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
