/*
 * Lets a ground-point building be touched: OnTouchMe first reports itself through the shared
 * static TouchEarthPointCallback, then runs the overridable OnSelected hook.
 */
using UnityEngine;
using System;
using valriren;
using ZenneRex;

/// <summary>
/// 控制泥土地的建筑,如大本营、资源点
/// </summary>

public class UI_BasePoint : MonoBehaviour {

	public static Action<UI_BasePoint> TouchEarthPointCallback = ((UI_BasePoint a) => {});
	
	public virtual void OnSelected()
	{}
	
	public virtual void OnDeselected()
	{}
	
	public void OnTouchMe()
	{
		TouchEarthPointCallback(this);
		OnSelected();
	}
}
