/*
 * A SpriteAnimationEffect subclass that requires a UI_Tk2dSpriteAnimator and switches NeedSync
 * off.
 */
using UnityEngine;

namespace valriren
{
	[RequireComponent(typeof(UI_Tk2dSpriteAnimator))]
	public class UI_SpriteAnimationEffect : SpriteAnimationEffect{
		public UI_SpriteAnimationEffect ()
		{
			NeedSync = false;
		}
	}
}
