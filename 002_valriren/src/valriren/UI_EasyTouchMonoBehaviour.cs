/*
 * Base MonoBehaviour for touch targets. It implements IEasyToucher with every handler returning
 * false, meaning not consumed, so a subclass overrides only the gestures it handles and lets the
 * rest pass on to later targets.
 */
using UnityEngine;

namespace valriren
{
public class UI_EasyTouchMonoBehaviour : MonoBehaviour, IEasyToucher {

	/// <summary>
	/// Reports the target disabled when the GameObject reference is null, the object is inactive in
	/// the hierarchy or this component is disabled; dispatchers skip such targets without
	/// unregistering them.
	/// </summary>
	public virtual bool disabled()
	{
		return null==gameObject||!gameObject.activeInHierarchy||!enabled;
	}
	
	public virtual bool On_PinchEnd(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_PinchIn(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_PinchOut(Gesture gesture)
	{
		return false;
	}
	
	/// <summary>
	/// An override returns true to stop the dispatch at this target.
	/// </summary>
	public virtual bool On_SimpleTap(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_DoubleTap(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_LongTapStart(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_LongTapEnd(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_LongTap(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_TouchDown2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_TouchUp2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_SimpleTap2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_SwipeStart2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_Swipe2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_SwipeEnd2Fingers(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_SwipeStart(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_Swipe(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_SwipeEnd(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_TouchStart(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_TouchDown(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_TouchUp(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_DragStart(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_Drag(Gesture gesture)
	{
		return false;
	}
	
	public virtual bool On_DragEnd(Gesture gesture)
	{
		return false;
	}

	public virtual bool On_TouchStart2Fingers(Gesture gesture)
	{
		return false;
	}
}
}
