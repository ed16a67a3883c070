/*
 * A SubAnimator subclass whose constructor switches NeedSync off for every instance.
 */
using UnityEngine;

public class UI_SubAnimator : SubAnimator
{
	public UI_SubAnimator ()
	{
		NeedSync = false;
	}
}
