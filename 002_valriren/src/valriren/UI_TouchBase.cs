/*
 * Base for touch handlers fed by UI_EasyTouchDelegate. The public On_* entry points filter by
 * finger count and forward to protected virtual hooks that return false by default, so a subclass
 * overrides only the hooks it needs. Start calls Init, which joins the shared OnResetTouch
 * broadcast and calls AddTouchEvents so the subclass can register its events. OnDestroy calls
 * Terminate, which removes every registration of this object and leaves the broadcast. One- and
 * two-finger swipes and drags all end up in the same OnDragStart, OnDrag and OnDragEnd hooks.
 */
using System;
using UnityEngine;

namespace valriren {
public class UI_TouchBase : UI_EasyTouchMonoBehaviour {
	/// <summary>
	/// Clips used by PlaySound; a null or empty array just means no sound is played.
	/// </summary>
	public AudioClip[] m_audioClips;

	/// <summary>
	/// Shared by all instances, each of which subscribes in Init; starting with an empty lambda
	/// lets callers invoke it without a null check even when nobody is subscribed.
	/// </summary>
	static public Action OnResetTouch = () => { };

	protected void PlaySound ()
	{
		if(m_audioClips!=null && m_audioClips.Length>0) 
			NGUITools.PlaySound (m_audioClips[0]);
	}

	/// <summary>
	/// Plays nothing when index is negative or past the end, e.g. index 2 with two clips.
	/// </summary>
	protected void PlaySound (int index)
	{
		if(m_audioClips!=null && index>=0 && m_audioClips.Length>index) 
			NGUITools.PlaySound (m_audioClips[index]);
	}
	/// <summary>
	/// Single-finger gestures only; a gesture with any other touch count returns false without
	/// calling the hook.
	/// </summary>
	public override bool On_LongTap (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnLongTap (gesture);
	}
	
	public override bool On_LongTapStart (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnLongTapStart (gesture);
	}
	
	public override bool On_LongTapEnd (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnLongTapEnd (gesture);
	}
	
	public override bool On_SwipeStart (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDragStart (gesture);
	}

	public override bool On_Swipe (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDrag (gesture);
	}
	
	public override bool On_SwipeEnd (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDragEnd (gesture);
	}
	
	public override bool On_DragStart (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDragStart (gesture);
	}
	
	public override bool On_Drag (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDrag (gesture);
	}
	
	public override bool On_DragEnd (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDragEnd (gesture);
	}
	
	public override bool On_TouchDown (Gesture gesture) {
		if (gesture.touchCount != 1)
			return false;
		return OnTouchDown (gesture);
	}
	
	public override bool On_TouchUp (Gesture gesture) {
		if (gesture.touchCount != 1)
			return false;
		return OnTouchUp (gesture);
	}
	public override bool On_DoubleTap (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnDoubleTap (gesture);
	}
	public override bool On_SimpleTap (Gesture gesture)
	{
		if (gesture.touchCount != 1)
			return false;
		return OnSimpleTap (gesture);
	}
	
	/// <summary>
	/// Pinch events skip the finger-count check and go straight to their hooks.
	/// </summary>
	public override bool On_PinchIn (Gesture gesture)
	{
		return OnPinchIn (gesture);
	}
	
	public override bool On_PinchOut (Gesture gesture)
	{
		return OnPinchOut (gesture);
	}
	
	public override bool On_PinchEnd (Gesture gesture)
	{
		return OnPinchEnd (gesture);
	}

	/// <summary>
	/// Two-finger swipes reuse the one-finger drag hooks, so a subclass can only tell them apart
	/// through gesture.touchCount.
	/// </summary>
	public override bool On_SwipeStart2Fingers (Gesture gesture)
	{
		if (gesture.touchCount != 2)
			return false;
		return OnDragStart (gesture);
	}

	public override bool On_Swipe2Fingers (Gesture gesture)
	{
		if (gesture.touchCount != 2)
			return false;
		return OnDrag (gesture);
	}
	
	public override bool On_SwipeEnd2Fingers (Gesture gesture)
	{
		if (gesture.touchCount != 2)
			return false;
		return OnDragEnd (gesture);
	}
	
	public override bool On_TouchStart2Fingers (Gesture gesture) {
		if (gesture.touchCount != 2)
			return false;
		return OnTouchStart2Fingers (gesture);
	}

	public override bool On_TouchDown2Fingers (Gesture gesture) {
		if (gesture.touchCount != 2)
			return false;
		return OnTouchDown2Fingers (gesture);
	}
	
	public override bool On_TouchUp2Fingers (Gesture gesture) {
		if (gesture.touchCount != 2)
			return false;
		return OnTouchUp2Fingers (gesture);
	}

	protected virtual bool OnSimpleTap (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnDoubleTap (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnTouchDown (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnTouchUp (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnDragStart (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnDrag (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnDragEnd (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnLongTapStart (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnLongTap (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnLongTapEnd (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnPinchIn (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnPinchOut (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnPinchEnd (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnTouchStart2Fingers (Gesture gesture)
	{
		return false;
	}

	protected virtual bool OnTouchDown2Fingers (Gesture gesture)
	{
		return false;
	}
	
	protected virtual bool OnTouchUp2Fingers (Gesture gesture)
	{
		return false;
	}

	void Start ()
	{
		Init ();
	}
	
	void OnDestroy ()
	{
		Terminate ();
	}

	/// <summary>
	/// The reset handler is subscribed before events are registered; a subclass that overrides Init
	/// must call base.Init to keep both steps.
	/// </summary>
	protected virtual void Init ()
	{
		OnResetTouch += HandleOnResetTouch;
		AddTouchEvents ();
		return;
	}

	protected virtual void Terminate ()
	{
		ClearTouchEvents ();
		OnResetTouch -= HandleOnResetTouch;
		return;
	}

	/// <summary>
	/// Removes every event this object registered, whichever subclass added it; does nothing when
	/// the delegate instance is absent.
	/// </summary>
	protected void ClearTouchEvents ()
	{
		var detegete = UI_EasyTouchDelegate.Instance;
		if (detegete)
			detegete.removeTarget (this);
	}

	protected virtual void HandleOnResetTouch ()
	{
	}

	protected virtual void AddTouchEvents ()
	{
	}
}
}
