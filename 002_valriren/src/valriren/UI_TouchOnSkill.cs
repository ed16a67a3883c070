/*
 * Turns taps into map positions for skill casting while the static TouchEnabled flag allows it.
 * The flag is read once at touch down into mEnabled, so changing it mid-touch does not affect that
 * touch's tap, double tap or touch up. When it is off, every handler returns false and no callback
 * fires.
 */
using System;
using UnityEngine;

namespace valriren {
public class UI_TouchOnSkill : UI_TouchBase
{
	/// <summary>
	/// Static and preset to empty lambdas, so firing them needs no subscriber.
	/// </summary>
	public static Action<Vector3> OnSimpleTapCallback = (Vector3 a) => { };

	public static Action<Vector3> OnDoubleTapCallback = (Vector3 a) => { };
	
	private bool mEnabled;

	public UI_TouchOnSkill ()
	{
	}
	
	public static bool TouchEnabled {
		get;
		set;
	}
	
	protected override void AddTouchEvents ()
	{
		// register touch event
		var detegete = UI_EasyTouchDelegate.Instance;
		if (detegete) {
			detegete.addTarget (this, EasyTouch.EventName.TouchDown, TouchPriority.CastSkill);
			detegete.addTarget (this, EasyTouch.EventName.Tap, TouchPriority.CastSkill);
			detegete.addTarget (this, EasyTouch.EventName.DoubleTap, TouchPriority.CastSkill);
			detegete.addTarget (this, EasyTouch.EventName.TouchUp, TouchPriority.CastSkill);
		}
	}

	protected override bool OnTouchDown (Gesture gesture)
	{
		mEnabled = TouchEnabled;
		return mEnabled;
	}

	public override bool On_TouchUp (Gesture gesture)
	{
		return mEnabled;
	}

	protected override bool OnSimpleTap (Gesture gesture)
	{
		if (mEnabled) {	
			OnSimpleTapCallback (Util2D.touchPositionOnMapX (gesture.position));		
		}
		return mEnabled;
	}

	protected override bool OnDoubleTap (Gesture gesture)
	{
		if (mEnabled) {	
			OnDoubleTapCallback (Util2D.touchPositionOnMapX (gesture.position));		
		}
		return mEnabled;
	}
}
}
