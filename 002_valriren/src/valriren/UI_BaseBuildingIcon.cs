/*
 * Off-screen indicator for the local player's base building. It starts hidden until
 * Building_Base.OnBaseBuildingActive reports a base owned by the local player. It then caches that
 * building, its battle component and its GameObject, and subscribes to its unit events. Each
 * frame, Update hides the icon by zero scale while the building is on screen. Off screen, it
 * restores the scale, shows the HP fraction and runs a colour tween while the base is under
 * attack. moveToBase pans the camera to the building and records an analytics button click.
 */
using UnityEngine;
using ZenneRex.DataAnalytics.EventModel;

namespace valriren
{
	public class UI_BaseBuildingIcon : MonoBehaviour {
		public UISprite	m_arrow;
		public UISprite	m_bg;
		public UISprite	m_icon;
		public UISprite m_hp;
		public TweenColor	m_tween;
		public UIAnchor	m_anchor;
		public UISlider m_hpSlider;
		public float m_CameraTime = 0.3f;
		public Color m_color_atk = Color.white;
		public Color m_color_idle = Color.white;
		
		private CameraController mCacheCamController;
		private GameObject 		mBuildingBaseGO;
		private Building	mBuilingBase;
		private BattleComponent mBattle;
		
		private Transform mCacheTrans;
		private Vector3 mCacheScale;
		
		void SetGoActive(bool toActive)
		{
			gameObject.SetActive(toActive);
		}
		
		void Awake () {
			mCacheTrans = transform;
			// The original scale is kept because Update hides the icon by zeroing the scale and
			// later restores this value.
			mCacheScale = transform.localScale;
			Building_Base.OnBaseBuildingActive += HandleOnBaseBuildingActive;
			// Stays hidden until a base-building event arrives.
			SetGoActive(false);			
		}
		
		void OnDestroy()
		{
			Building_Base.OnBaseBuildingActive -= HandleOnBaseBuildingActive;
			if(mBuilingBase)
			{
				mBuilingBase.UnitEventCallback -= HandleOnBuildingEventCallback;
			}
		}
		
		void HandleOnBaseBuildingActive (Building_Base bb, bool bActive)
		{
			if (bb.playerOwner && bb.playerOwner.isLocalPlayer)
			{
				SetGoActive(bActive);
				mBuilingBase = bb;
				if(mBuilingBase)
				{
					mBattle = mBuilingBase.battle;
					mBuildingBaseGO = mBuilingBase.gameObject;
					mBuilingBase.UnitEventCallback += HandleOnBuildingEventCallback;
				}
			}
		}
		void HandleOnBuildingEventCallback (UnitEventInfo obj)
		{
			Building_Base bb = obj.sender as Building_Base;
			if(bb.playerOwner && bb.playerOwner.isLocalPlayer)
			{
				SetGoActive(true);
				mBuilingBase = bb;
				if (mBuilingBase){	
					mBattle = mBuilingBase.battle;
					mBuildingBaseGO = mBuilingBase.gameObject;
				}
			}
			else
			{
				// An event from a building the local player does not own clears the cached
				// references, so the next Update hides the icon.
				SetGoActive(false);
				mBuildingBaseGO = null;
				mBattle = null;
			}
		}

		void Update () {
			
			if (null == mBuildingBaseGO)
			{
				SetGoActive(false);
				return;
			}
			if (Util2D.IsInScreen(mBuildingBaseGO))
			{
				mCacheTrans.localScale = Vector3.zero;
			}
			else
			{
				mCacheTrans.localScale = mCacheScale;
				m_hpSlider.value = mBattle.hpPercent;
				// The XOR is true only when the tween state differs from the attack state, so the
				// tween changes only on a transition. Its duration scales with remaining HP: 40%
				// HP gives 0.5 × 0.4 = 0.2 s.
				if (mBattle.isUnderAttack ^ m_tween.enabled)
				{
					m_tween.enabled = mBattle.isUnderAttack;
					m_tween.duration = 0.5f * mBattle.hpPercent;
				}
			}

		}
		
		public void moveToBase()
		{
			if (mCacheCamController == null)
			{
				mCacheCamController = CameraController.instance;
			}

			if (mCacheCamController)
			{
				mCacheCamController.MoveTo(mBuildingBaseGO.transform.position, m_CameraTime);
				
				ButtonClickEvent et = (AnalyticsEvent.Get(AnalyticsEventType.ButtonClick)
				                       as ButtonClickEvent);
				
				if (et != null)
				{
					et.Collect(ButtonClickEvent.Category.MoveToBase);
				}
			}
		}
	}
}
