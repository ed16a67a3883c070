/*
 * Camera touch handling plus a small repeat filter. UI_TouchOnCam turns one-finger drags into
 * camera panning and pinches into zoom on the CameraController singleton. It re-registers its
 * events whenever UI_Mode reports a mode change, and the mode decides which pinch event names are
 * used. Ending a drag or pinch fires the shared OnResetTouch broadcast. TouchFiltration remembers
 * the time and position of the last accepted command or touch, and reports repeats that come too
 * soon and too close.
 */
using System;
using UnityEngine;

namespace valriren {
public class TouchFiltration
{
	private UnitCommandType 	mCacheLastCommandType;
	private Vector3 	mCacheLastPos = Vector3.zero;
	private float 		mCacheLastCommandTime = 0;
	private UnityEngine.Object 			mCacheLastTarget;
	private float mToleranceDistance;
	private float mToleranceTime;
	public TouchFiltration(float time, float distance)
	{
		mToleranceDistance = distance;
		mToleranceTime = time;
	}
	public TouchFiltration()
	{
		mToleranceDistance = 32;
		mToleranceTime = 1;
	}
	
	/// <summary>
	/// A command counts as a repeat only when its type matches the cached one. ForceAttack must
	/// have the same target within the tolerance time; any other type must be within both the time
	/// and the distance. Only accepted commands refresh the cache, so repeats are measured from the
	/// last accepted one. With defaults 1 and 32: accepted at t=0 at the origin, the same type at
	/// t=0.5 at (10,0,0) is ignored; at t=1.2 it is accepted and becomes the new reference.
	/// </summary>
	public bool ShouldIgnorCommand (UnitCommandType type, Vector3 pos, UnityEngine.Object target = null)
	{
		bool result = false;
		if (mCacheLastCommandType == type) {
			if (type == UnitCommandType.ForceAttack) {
				result = ((target == mCacheLastTarget) && !CheckToleranceTimePassed ());
			} else {
				float time = PvpTime.time - mCacheLastCommandTime;
				float distance = Vector3.Distance (pos, mCacheLastPos);
				result = ((time <= mToleranceTime) && ((distance <= mToleranceDistance)));
			}
		}
		if (!result) {
			mCacheLastCommandType = type;
			mCacheLastCommandTime = PvpTime.time;
			mCacheLastPos = pos;
			mCacheLastTarget = target;
		}
		return result;
	}

	protected bool CheckToleranceTimePassed ()
	{
		return (PvpTime.time - mCacheLastCommandTime) > mToleranceTime;
	}
	
	/// <summary>
	/// Shares the time and position cache with ShouldIgnorCommand but ignores type and target, so a
	/// recent accepted command can suppress a nearby touch and vice versa.
	/// </summary>
	public bool ShouldIgnorTouch (Gesture gesture)
	{
		bool result = false;
		float time = PvpTime.time - mCacheLastCommandTime;
		float distance = Vector3.Distance(gesture.position, mCacheLastPos);
		result = ((time <= mToleranceTime) && ((distance <= mToleranceDistance)));
		if (!result) {
			mCacheLastCommandTime = PvpTime.time;
			mCacheLastPos = gesture.position;
		}
		return result;
	}
}

public class UI_TouchOnCam : UI_TouchBase
{

	CameraController mCC;

	public UI_TouchOnCam ()
	{
	}

	static public Action OnSimpleTap2Fingers = () => { };

	/// <summary>
	/// Subscribes in Awake, before Start runs Init; Terminate unsubscribes.
	/// </summary>
	void Awake ()
	{
		UI_Mode.OnUxModeChanged += HandleOnUxModeChanged;
	}

	protected override void Init ()
	{
		base.Init ();
		
		// Cached after base.Init has already registered events; each handler checks mCC and still
		// returns true when no controller exists.
		mCC = CameraController.instance;
	}

	protected override void Terminate ()
	{
		UI_Mode.OnUxModeChanged -= HandleOnUxModeChanged;
		base.Terminate ();
	}

	protected override void AddTouchEvents ()
	{
		var detegete = UI_EasyTouchDelegate.Instance;
		if (detegete) {
			if (UI_Mode.TeamLeaderMode) {
				detegete.addTarget (this, EasyTouch.EventName.PinchIn, TouchPriority.Default);
				detegete.addTarget (this, EasyTouch.EventName.PinchOut, TouchPriority.Default);
				detegete.addTarget (this, EasyTouch.EventName.PinchEnd, TouchPriority.Default);
			} else {
				detegete.addTarget (this, EasyTouch.EventName.PinchInH, TouchPriority.Default);
				detegete.addTarget (this, EasyTouch.EventName.PinchOutH, TouchPriority.Default);
				detegete.addTarget (this, EasyTouch.EventName.PinchEndH, TouchPriority.Default);
			}
			
			detegete.addTarget (this, EasyTouch.EventName.DragStart, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.Swipe, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.DragEnd, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.SimpleTouch2Fingers, TouchPriority.Default);
		}
	}

	void RegistOldTouchEvents ()
	{
		UI_EasyTouchDelegate detegete = UI_EasyTouchDelegate.Instance;
		if (detegete) {
			detegete.addTarget (this, EasyTouch.EventName.PinchIn, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.PinchOut, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.PinchEnd, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.DragStart, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.Swipe, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.DragEnd, TouchPriority.Default);
			detegete.addTarget (this, EasyTouch.EventName.SimpleTouch2Fingers, TouchPriority.Default);
		}	
	}

	void RegistNewTouchEvents ()
	{	
		AddTouchEvents ();
	}

	/// <summary>
	/// Clears all registrations first, so a switch replaces the existing set instead of adding to
	/// it. The new path reads UI_Mode.TeamLeaderMode, not bNew, to pick pinch names; the old path
	/// always uses the plain pinch names.
	/// </summary>
	void HandleOnUxModeChanged (bool bNew)
	{
		ClearTouchEvents ();
		if (bNew) {
			RegistNewTouchEvents ();
		} else {
			RegistOldTouchEvents ();
		}
	}

	protected override bool OnPinchIn (Gesture gesture)
	{
		if (mCC)
			mCC.ZoomIn (gesture);
		return true;
	}

	protected override bool OnPinchOut (Gesture gesture)
	{
		if (mCC)
			mCC.ZoomOut (gesture);
		return true;
	}
	
	protected override bool OnPinchEnd (Gesture gesture)
	{
		OnResetTouch ();
		return true;
	}

	protected override bool OnDragStart (Gesture gesture)
	{
		if (mCC)
			mCC.StartDrag (gesture.position);
		return true;
	}

	protected override bool OnDrag (Gesture gesture)
	{
		if (mCC)
			mCC.Drag (gesture.position);
		return true;
	}

	/// <summary>
	/// Stops the drag before the reset broadcast, which also reaches this object's
	/// HandleOnResetTouch and so ResetTouch on the controller.
	/// </summary>
	protected override bool OnDragEnd (Gesture gesture)
	{
		if (mCC)
			mCC.StopDrag (gesture);
		OnResetTouch ();
		return true;
	}

	protected override void HandleOnResetTouch ()
	{
		if (mCC)
			mCC.ResetTouch ();
	}
	
	/// <summary>
	/// Overrides the public entry directly, so no finger-count check runs before the static
	/// callback fires.
	/// </summary>
	public override bool On_SimpleTap2Fingers (Gesture gesture)
	{
		OnSimpleTap2Fingers ();
		return true;
	}
}
}
