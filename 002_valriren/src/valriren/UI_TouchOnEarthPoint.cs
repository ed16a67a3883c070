/*
 * Passes taps on objects under the earth camera to their UI_BasePoint. It picks against the
 * default layer through UI_3DEarthTouch's camera, and a tap plays the first clip and calls
 * OnTouchMe. The public On_* entries are overridden directly, skipping the base finger-count
 * check. Double tap, touch down and touch up return true over a point without acting on it.
 */
using UnityEngine;

namespace valriren {
public class UI_TouchOnEarthPoint : UI_TouchBase
{
	public UI_TouchOnEarthPoint ()
	{
	}

	protected override void AddTouchEvents ()
	{
		// register touch event
		var detegete = UI_EasyTouchDelegate.Instance;
		detegete.addTarget (this, EasyTouch.EventName.Tap, TouchPriority.EarthPoint);
		detegete.addTarget (this, EasyTouch.EventName.DoubleTap, TouchPriority.EarthPoint);
	}

	private UI_BasePoint GetPoint (Gesture gesture)
	{
		GameObject go = Util2D.PickObject (UI_3DEarthTouch.Instance.m_camera, gesture.position, SiegeConfig.DefaultLayerMask);
		if (go)
			return go.GetComponentInParent<UI_BasePoint> ();
		return null;
	}


	public override bool On_DoubleTap (Gesture gesture)
	{
		UI_BasePoint point = GetPoint (gesture);
		if (null != point) {
			return true;
		}
		return false;
	}

	public override bool On_SimpleTap (Gesture gesture)
	{
		UI_BasePoint point = GetPoint (gesture);
		if (null != point) {
			PlaySound ();
			point.OnTouchMe ();
			return true;
		}
		return false;
	}
	
	public override bool On_TouchUp (Gesture gesture)
	{
		UI_BasePoint point = GetPoint (gesture);
		if (null != point) {
			return true;
		}
		return false;
	}
	
	public override bool On_TouchDown (Gesture gesture)
	{
		UI_BasePoint point = GetPoint (gesture);
		if (null != point) {
			return true;
		}
		return false;
	}
}
}
