/*
 * Spawns a one-shot pooled arrow effect where the player tapped, choosing the animation clip and
 * tint from the tap mode and the arrow type. The prefab is loaded on first use and cached. While
 * loading fails, every call returns without spawning.
 */
using UnityEngine;

namespace valriren
{
	public static class MouseArrow
	{
		static GameObject mPrefab;

		public static void show(MouseArrowType aType, Vector2 pos)
		{
			// Maps the 2D tap position onto the map through Util2D and forwards it to the 3D
			// overload.
			show(aType, Util2D.touchPositionOnMapX((Vector3)pos));
		}

		static Color mAttackColor = new Color(1.0f, 0.22f, 0.22f, 1.0f);
		static Color mMoveColor = new Color(0.31f, 0.72f, 1.0f, 1.0f);
		
		public static void show(MouseArrowType aType, Vector3 pos)
		{
			if (mPrefab == null)
			{
                mPrefab = AssetsMgr.Load(SiegeConfig.UIPrefab_MouseArrow) as GameObject;
			}
			if (mPrefab == null)
				return;

            GameObject mouse_arrow = PoolUtil.InstantiateWithPool(mPrefab, pos, Quaternion.identity);
            mouse_arrow.SetActive(true);
			
			UI_Tk2dSpriteAnimator anim = mouse_arrow.GetComponent<UI_Tk2dSpriteAnimator>();
			string clipName = null;
			tk2dSprite spri = mouse_arrow.GetComponent<tk2dSprite>();

			// With TapForceMove on, a move uses its own clip untinted and an attack uses the
			// shared clip tinted red. With it off, a move uses the shared clip tinted blue and an
			// attack uses its own clip untinted. Other types get the shared clip in blue. Untinted
			// cases keep the colour the sprite already has.
			if(UI_Mode.TapForceMove)
            {
                switch (aType)
                {
                    case MouseArrowType.move:
				        clipName = "Common_Effect_TacticalMove_1";
				        break;

				    case MouseArrowType.attack:
				        clipName = "Common_Effect_TacticalMove_3_1";
				        spri.color = mAttackColor;
				        break;

				    default:
				        clipName = "Common_Effect_TacticalMove_3_1";
				        spri.color = mMoveColor;
				        break;
				}

            }
            else
            {
                switch (aType)
                {
                    case MouseArrowType.move:
				        clipName = "Common_Effect_TacticalMove_3_1";
				        spri.color = mMoveColor;
				        break;

				    case MouseArrowType.attack:
				        clipName = "Common_Effect_TacticalMove_A";
				        break;

				    default:
				        clipName = "Common_Effect_TacticalMove_3_1";
				        spri.color = mMoveColor;
				        break;
				}
            }
		
			if (clipName != null)
			{
				tk2dSpriteAnimationClip clip = anim.GetClipByName(clipName);
				if (clip != null)
				{
					// Playing the clip once lets the effect finish instead of looping.
					clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
					anim.Play(clip);
				}
                else
                {
                    // When the clip is missing, the spawned instance is destroyed outright.
                    GameObject.Destroy(mouse_arrow);
                }
			}
		}
	}
}
