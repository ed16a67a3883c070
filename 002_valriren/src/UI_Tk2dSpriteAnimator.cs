/*
 * A tk2dSpriteAnimator subclass whose constructor switches NeedSync off for every instance.
 */
using UnityEngine;

public class UI_Tk2dSpriteAnimator : tk2dSpriteAnimator
{
	public UI_Tk2dSpriteAnimator ()
	{
		NeedSync = false;
	}
}
