/*
 * Shows an animated marker on a unit or trap. One of two static loaders creates the prefab,
 * parents it, sets its position and scale, and stores the hint type. Start runs after that type is
 * set and picks which of two sprite animators plays, hiding the other one's renderer. For Destroy
 * and Protect hints, a completion callback switches to the second clip and starts an endless scale
 * pulse.
 */
using UnityEngine;
using valriren;
namespace valriren.UI
{
	public class UI_UnitHint : MonoBehaviour
	{
		private const string mScaleTweenName = "UI_UnitHintPlayFocusAnimation";

		/// <summary>
		/// living hint anim (from back to forward)
		/// </summary>
		public UI_Tk2dSpriteAnimator m_backSpriteAnim;

		private tk2dSprite m_sprite;
		private UI_Tk2dSpriteAnimator m_animator;
		
		private HintType m_hintType;

		private Vector3 mSpriteScale;
		private Vector3 mSpriteScaleTo;

		public static UI_UnitHint LoadFromPrefab(BaseUnit unit, int type)
		{
			// Returns null when there is no unit. The prefab-load branch also returns null if the
			// load fails.
			if (unit == null || unit.gameObject == null) return null;
			
			GameObject renderT = UtilGO.Load (SiegeConfig.UIPrefab_UnitHint);
			if (renderT) 
			{
				Transform t = renderT.transform;
				
				t.parent = unit.unitTransform;
				
				EffectComponent effectComp = unit.gameObject.GetComponent<EffectComponent>();
				
				// Type 2 ignores the effect-area offset and sits at the unit's origin. So does any
				// unit without an EffectComponent.
				if (effectComp != null && type != 2)
					t.localPosition = new Vector3(effectComp.effectAreaOffset.x, effectComp.effectAreaOffset.y, 0);
				else
					t.localPosition = Vector3.zero;
				
				// The hint's uniform scale is the unit's selected radius divided by 100. For the
				// two listed unit IDs, that scale is doubled.
				float selectedR = unit.ui.selectedRadius / 100;
				if (unit.unitID == UnitIDEnum.UU_Mitrailleur || unit.unitID == UnitIDEnum.UU_Crab) 
				{
					//children may big
					selectedR *= 2;
				}
				t.localScale = new Vector3(selectedR, selectedR, selectedR);
				UI_UnitHint ret = renderT.GetComponent<UI_UnitHint>();
				// The hint type is set before Unity calls Start, so Start can branch on it.
				ret.m_hintType = (HintType)type;
				
				return ret;
			}
			else return null;
		}

		public static UI_UnitHint LoadFromPrefab(TrapTrigger t)
		{
			if (t == null || t.gameObject == null) return null;

			GameObject renderT = UtilGO.Load (SiegeConfig.UIPrefab_UnitHint);
			if (renderT) 
			{
				Transform trans = renderT.transform;
				
				trans.parent = t.transform;
				
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
				
				UI_UnitHint ret = renderT.GetComponent<UI_UnitHint>();
				ret.m_hintType = HintType.TrigerHint;

				return ret;
			}
			else return null;
		}

		public void Start()
		{
			m_animator = GetComponent<UI_Tk2dSpriteAnimator>();
			
			m_sprite = gameObject.GetComponent<tk2dSprite>();
			
			// Destroy and Protect play on this object's own animator and hide the back sprite.
			// Occupy and trigger hints play on the back sprite and hide the front one.
			if (m_hintType == HintType.Destroy)
			{
				m_animator.Play("UI_Eff_HintDestroy_1");
				m_animator.AnimationCompleted += OnAnimationCompleted;
				
				MeshRenderer mr = m_backSpriteAnim.transform.GetComponent<MeshRenderer>();
				mr.enabled = false;
			}
			else if (m_hintType == HintType.ProtectHint)
			{
				m_animator.Play("UI_Eff_HintProtect_1");
				m_animator.AnimationCompleted += OnAnimationCompleted;
				
				MeshRenderer mr = m_backSpriteAnim.transform.GetComponent<MeshRenderer>();
				mr.enabled = false;
			}
			else if (m_hintType == HintType.Occupy)
			{
				// The back sprite becomes the one whose scale is recorded and tweened.
				m_sprite = m_backSpriteAnim.gameObject.GetComponent<tk2dSprite>();
				
				m_backSpriteAnim.Play("UI_Eff_HintTrigger_1");
				
				MeshRenderer mr = m_animator.transform.GetComponent<MeshRenderer>();
				mr.enabled = false;
			}
			else if (m_hintType == HintType.TrigerHint)
			{
				m_sprite = m_backSpriteAnim.gameObject.GetComponent<tk2dSprite>();
				
				m_backSpriteAnim.Play("UI_Eff_HintTrigger_1");
				
				MeshRenderer mr = m_animator.transform.GetComponent<MeshRenderer>();
				mr.enabled = false;
			}

			// The recorded scale and its 90% copy are the two ends of the focus pulse.
			mSpriteScale = m_sprite.scale;

			mSpriteScaleTo = new Vector3(m_sprite.scale.x * 0.9f, m_sprite.scale.y * 0.9f, m_sprite.scale.z * 0.9f);
		}

		/// <summary>
		/// This only runs for Destroy and Protect hints, since only they subscribe. It starts the
		/// pulse after switching to the "_2" clip.
		/// </summary>
		private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
		{
			if (clip.name == "UI_Eff_HintDestroy_1")
			{
				animator.Play("UI_Eff_HintDestroy_2");
			}
			else if (clip.name == "UI_Eff_HintProtect_1")
			{
				animator.Play("UI_Eff_HintProtect_2");
			} 
			PlayFocusAnimation();
		}

		/// <summary>
		/// The tween ping-pongs forever over 0.5 s. For example, a scale of (1,1,1) swings to
		/// (0.9,0.9,0.9) and back. iTween calls OnUpdateTweenScale by name on each update.
		/// </summary>
		private void PlayFocusAnimation() 
		{
			iTween.ValueTo(gameObject, UI_iTween.HashX(new object[] {
			                                          "name", mScaleTweenName, 
			                                          "from", mSpriteScale, "to", mSpriteScaleTo, "time", 0.5f, 
			                                          "onupdate", "OnUpdateTweenScale",
			                                          "onupdatetarget", gameObject, 
			                                          "oncompletetarget", gameObject,
			                                          "looptype", iTween.LoopType.pingPong }));
		}

		private void OnUpdateTweenScale(Vector3 value) 
		{
			m_sprite.scale = value;
		}
	}
}
