/*
 * Forwards single-finger taps, registered at UnitUI priority, to the UI_ResourceCollect parent of
 * whatever UI-layer object lies under the touch, playing the first clip and returning true only
 * when one is found.
 */
using UnityEngine;

namespace valriren.UI {
public class UI_TouchOnResourceBuilding : UI_TouchBase
{
	public UI_TouchOnResourceBuilding ()
	{
	}
	
	protected override void AddTouchEvents ()
	{
		var detegete = UI_EasyTouchDelegate.Instance;
		if (detegete) {
			detegete.addTarget (this, EasyTouch.EventName.Tap, TouchPriority.UnitUI);
		}
	}
	
	protected override bool OnSimpleTap (Gesture gesture)
	{
		GameObject go = Util2D.PickObject (gesture.position, SiegeConfig.UILayerMask);
		if (go == null)
			return false;
		UI_ResourceCollect rc = go.GetComponentInParent<UI_ResourceCollect> ();
		if (rc) {
			PlaySound ();
			rc.OnToucheMe ();
			return true;
		}
		return false;
	}
}
}
