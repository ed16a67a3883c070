// Stand-in for EasyTouch (3.x API, with this project's extra event names): the events the game listens to and the gesture they carry; no touch ever reaches it, so nothing raises them by itself.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's EasyTouch in instance from Awake until it is destroyed, so SetEnabled can
/// switch it. The static events only gather handlers, because nothing here invokes them.
/// </summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void DoubleTapHandler(Gesture gesture);
    public delegate void LongTapStartHandler(Gesture gesture);
    public delegate void LongTapHandler(Gesture gesture);
    public delegate void LongTapEndHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);
    public delegate void SwipeStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);
    public delegate void TouchStart2FingersHandler(Gesture gesture);
    public delegate void TouchDown2FingersHandler(Gesture gesture);
    public delegate void TouchUp2FingersHandler(Gesture gesture);
    public delegate void PinchInHandler(Gesture gesture);
    public delegate void PinchOutHandler(Gesture gesture);
    public delegate void SwipeStart2FingersHandler(Gesture gesture);
    public delegate void Swipe2FingersHandler(Gesture gesture);
    public delegate void SwipeEnd2FingersHandler(Gesture gesture);

    public enum EventName
    {
        None,
        On_Cancel,
        On_Cancel2Fingers,
        On_TouchStart,
        On_TouchDown,
        On_TouchUp,
        On_SimpleTap,
        On_DoubleTap,
        On_LongTapStart,
        On_LongTap,
        On_LongTapEnd,
        On_DragStart,
        On_Drag,
        On_DragEnd,
        On_SwipeStart,
        On_Swipe,
        On_SwipeEnd,
        On_TouchStart2Fingers,
        On_TouchDown2Fingers,
        On_TouchUp2Fingers,
        On_SimpleTap2Fingers,
        On_DoubleTap2Fingers,
        On_LongTapStart2Fingers,
        On_LongTap2Fingers,
        On_LongTapEnd2Fingers,
        On_Twist,
        On_TwistEnd,
        On_PinchIn,
        On_PinchOut,
        On_PinchEnd,
        On_DragStart2Fingers,
        On_Drag2Fingers,
        On_DragEnd2Fingers,
        On_SwipeStart2Fingers,
        On_Swipe2Fingers,
        On_SwipeEnd2Fingers,
        On_EasyTouchIsReady,

        // This project's own names.
        TouchDown,
        TouchUp,
        Tap,
        DoubleTap,
        DragStart,
        DragEnd,
        Swipe,
        PinchIn,
        PinchOut,
        PinchEnd,
        PinchInH,
        PinchOutH,
        PinchEndH,
        SimpleTouch2Fingers,
    }

    /// <summary>
    /// This stub declares only these events. EasyTouch also has events for other EventName names,
    /// such as On_Cancel, On_Twist and On_PinchEnd.
    /// </summary>
    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event SimpleTapHandler On_SimpleTap;
    public static event DoubleTapHandler On_DoubleTap;
    public static event LongTapStartHandler On_LongTapStart;
    public static event LongTapHandler On_LongTap;
    public static event LongTapEndHandler On_LongTapEnd;
    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;
    public static event SwipeStartHandler On_SwipeStart;
    public static event SwipeHandler On_Swipe;
    public static event SwipeEndHandler On_SwipeEnd;
    public static event TouchStart2FingersHandler On_TouchStart2Fingers;
    public static event TouchDown2FingersHandler On_TouchDown2Fingers;
    public static event TouchUp2FingersHandler On_TouchUp2Fingers;
    public static event PinchInHandler On_PinchIn;
    public static event PinchOutHandler On_PinchOut;
    public static event SwipeStart2FingersHandler On_SwipeStart2Fingers;
    public static event Swipe2FingersHandler On_Swipe2Fingers;
    public static event SwipeEnd2FingersHandler On_SwipeEnd2Fingers;

    /// <summary>
    /// The EasyTouch of the scene, set when it wakes.
    /// </summary>
    public static EasyTouch instance;

    public bool enable = true;
    public bool enabledNGuiMode = false;
    public LayerMask nGUILayers;
    public List<Camera> nGUICameras = new List<Camera>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void SetEnabled(bool enable)
    {
        if (instance != null)
        {
            instance.enable = enable;
        }
    }

    /// <summary>
    /// No finger is ever down.
    /// </summary>
    public static int GetTouchCount()
    {
        return 0;
    }
}

/// <summary>
/// What EasyTouch hands to a handler about the touch.
/// </summary>
public class Gesture
{
    /// <summary>
    /// This stub has only these fields. EasyTouch's Gesture also carries fingerIndex, pickObject
    /// and helpers such as GetSwipeOrDragAngle.
    /// </summary>
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public float deltaTime;
    public float swipeLength;
    public float deltaPinch;
    public float twoFingerDistance;
}
