/*
 * Battle-screen UI singleton. OnAwake indexes the unit and skill buttons, caches the 3D UI
 * transform and subscribes to base-building, repair and regain events. OnStart hooks touch input,
 * camera follow and local energy changes, and Terminate removes these handlers. The static
 * SetPlayerUI and SetTouchRespond let other code show or hide player panels, with camera blur, and
 * switch touch input. It also rotates the 3D UI object from swipe gestures, shows energy-gain
 * effects and toggles UI_Mode.TapForceMove together with its label.
 */
using UnityEngine;
using System;
using valriren;
using ZenneRex.DataAnalytics.EventModel;

namespace valriren
{
	using UI;

	public class UI_Battle : UI_Singleton<UI_Battle> {
		
		public UICamera 			m_UICam;
		public UI_MiniMap			m_minimap;
		public UIMissionPanel[] 	m_MissionPanels;
		
		public UI_MilestonesInBattle m_ui_milstones;
		
		public GameObject 	m_playerUI;
		public GameObject 	m_UI_PanelButtom;
		public GameObject	m_UI_SkillUnits;
		public GameObject	m_UI_Units;
		public GameObject 	m_UI_Skills;
		public UILabel	m_LvName;
		public GameObject  m_Pause;
		[HideInInspector]
		public UI_UnitBtn[] UnitButtons;
		
		private UI_TouchOnTeam mTouch;
		public UITweener m_unitTweener;
		
		public static Action OnUIConfigAwake = () => { };
		public UIPanel m_dynamicPanel;
		/// <summary>
		/// 动态UI层的根
		/// </summary>
		/// <value>The dynamic root.</value>
		public Transform dynamicRoot
		{
			get { return m_dynamicPanel.transform;}
		}
		
		protected override void OnAwake ()
		{
			base.OnAwake ();
			InitPlayerUI();
			if (m_UI3DGO != null)
			{
				mCacheUICamTrans = m_UI3DGO.transform;
			}

			Building_Base.OnBaseBuildingActive += HandleOnBaseBuildingActive;
			OnUIConfigAwake();
			UnitExtraBehaviour_Repair.OnRepairCompelete += HandleOnRepairCompelete;
			UnitExtraBehaviour_Regain.OnRegainCompelete += HandleOnRepairCompelete;
			// The pause button is hidden whenever the main battle level is zero or higher.
			if (GameMgr.Data.userLevels.BattleMainLevel() >= 0)
			{
				m_Pause.SetActive(false);
			}
		}
		
		protected override void OnStart ()
		{
			base.OnStart ();
			RegistEasyTouch();
			if (CameraController.instance)
			{
				CameraController.instance.OnFollowCallback += HandleOnFollowCallback;
			}
			if (GameMgr.isReplay())
			{
				m_UI_PanelButtom.SetActive(false);
			}
			if (PlayerManager.localPlayer)
			{
				PlayerManager.localPlayer.OnEnergyChnaged += HandleOnEnergyChnaged;
			}
			if (LevelSingleton<VictoryPointManager>.Instance != null)
			{
				m_ui_milstones.InitUI ();
			}
			else
			{
				m_ui_milstones.gameObject.SetActive(false);
			}
			
		}
		
		void InitPlayerUI()
		{
			if (m_UI_Units)
			{
				UnitButtons = m_UI_Units.GetComponentsInChildren<UI_UnitBtn>();
				for (int i = 0, length = UnitButtons.Length; i < length; ++i)
				{
					UnitButtons[i].SetIndex(i);
				}
			}
			
			if (m_UI_Skills)
			{
				UI_SkillBtn[] skills = m_UI_Skills.GetComponentsInChildren<UI_SkillBtn>();
				// i only supplies the count; each skill button receives its child order as its
				// index, starting at 0.
				for (int i = skills.Length, index = 0, length = i; index < length; ++index)
				{
					skills[index].SetIndex(index);
				}
			}
		}
		
		public void ActiveUnitButton(int index)
		{
			if (UnitButtons == null || index < 0 || index >= UnitButtons.Length)
			{
				return;
			}
			UnitButtons[index].BecomeActive(index);
		}
		
		public void SelectUnitButton()
		{
			// Reset first so the flag stays false when no button accepts. The first unit button
			// whose TrySelect succeeds wins, and later buttons are not tried.
			hasTeamToPutIn = false;
			int index = 0, length = UnitButtons.Length;
			for (; index < length; ++index)
			{
				if (UnitButtons[index].TrySelect())
				{
					hasTeamToPutIn = true;
					break;
				}
			}		
		}
		
		public bool hasTeamToPutIn
		{
			get;
			set;
		}
		
		protected override void Terminate ()
		{
			if (CameraController.instance)
			{
				CameraController.instance.OnFollowCallback -= HandleOnFollowCallback;
			}
			Building_Base.OnBaseBuildingActive -= HandleOnBaseBuildingActive;
			UnitExtraBehaviour_Repair.OnRepairCompelete -= HandleOnRepairCompelete;
			UnitExtraBehaviour_Regain.OnRegainCompelete -= HandleOnRepairCompelete;
			// Setting this static delegate to null drops every handler attached to it, not only
			// ones added by this object.
			UI_UnitBtn.OnNewButtonActived = null;
			
			if (PlayerManager.localPlayer)
			{
				PlayerManager.localPlayer.OnEnergyChnaged -= HandleOnEnergyChnaged;
			}
		}

		void HandleOnEnergyChnaged (int v, Vector3 pos)
		{
			// A zero position counts as no world position, so this energy change shows no effect
			// or label.
			if (pos == Vector3.zero)
			{
				return;
			}
			GetSkillMpEffect(pos, v);
		}
		
		void HandleOnRepairCompelete (Building_Base u)
		{
			if (u != null && u.playerOwner != null && u.playerOwner.isLocalPlayer)
			{
				SetPlayerUI(true, PlayerUIEnum.unit);
			}
		}
		
		/// <summary>
		/// Showing panels closes the camera blur and hiding them opens it. Nothing happens, blur
		/// included, when no UI_Battle instance exists.
		/// </summary>
		public static void SetPlayerUI(bool toShow, PlayerUIEnum type = PlayerUIEnum.all)
		{
			if (UI_Battle.Instance == null) return;
			
			UI_Battle.Instance.ShowPlayerUI(toShow, type);
			
			if (toShow)
			{
				if (CameraController.instance)
				{
					CameraController.instance.closeBlur();
				}
			}
			else
			{
				if (CameraController.instance)
				{
					CameraController.instance.openBlur();
				}
			}
		}

		void ClearTouch()
		{
			if (null == mTouch)
			{
				// The lookup happens lazily and its result is cached; Reset runs only if an
				// instance was found.
				mTouch = GameObject.FindObjectOfType(typeof(UI_TouchOnTeam)) as UI_TouchOnTeam;
			}
			if (mTouch)
			{
				mTouch.Reset();
			}
		}
		
		public static void SetTouchRespond(bool toActive)
		{
			UI_EasyTouchDelegate.Instance.TouchEnabled = toActive;
			// Only disabling clears the current touch state; enabling just sets the flag.
			if (false == toActive && UI_Battle.Instance)
			{
				UI_Battle.Instance.ClearTouch();
			}
		}
		
		public void OnBtnPause()
		{
			UI_Pause.Show(transform);
		}
		
		void HandleOnBaseBuildingActive (Building_Base bb, bool bActive)
		{
			if (bb.playerOwner && bb.playerOwner.isLocalPlayer)
			{
				SetPlayerUI(bActive, PlayerUIEnum.unit);
			}
		}
		
		void ShowPlayerUI(bool toShow, PlayerUIEnum type)
		{
			switch(type)
			{
			case PlayerUIEnum.all:
				ShowPlayerUI(m_playerUI, toShow);
				break;
			case PlayerUIEnum.unit:
				ShowPlayerUI(m_UI_Units, toShow);
				break;
			case PlayerUIEnum.skill:
				ShowPlayerUI(m_UI_Skills, toShow);
				break;
			}
		}
		
		void ShowPlayerUI(GameObject go, bool toShow)
		{
			if (go)
			{
				go.SetActive(toShow);
			}
		}
		
		string tweenName = "UICameraTween";
		public GameObject m_UI3DGO;
		/// <summary>
		/// 每渲染一帧旋转角度控制
		/// </summary>
		[Range(0f, 1f)]
		public float m_3DFactor = 0.15f;
		
		Transform mCacheUICamTrans;
		bool mSwiped;
		
		public void StopUICamera()
		{
			if (m_UI3DGO == null)
			{
				return;
			}
			mSwiped = false;
			// The tween is named so UICameraRotate can stop it by name when a new swipe begins.
			iTween.RotateTo(m_UI3DGO, UI_iTween.HashX("name", tweenName,
										  "time", 0.5f, 
										  "rotation", Vector3.zero,
										  "easetype", iTween.EaseType.easeOutBounce));
		}
		
		/// <summary>
		/// 场景内的UI3d摄像机旋转
		/// </summary>
		public void UICameraRotate(Gesture gesture)
		{
			if (m_UI3DGO == null)
			{
				return;
			}
			// The first swipe update after StopUICamera stops the return tween, so it does not
			// fight the manual rotation.
			if (!mSwiped)
			{
				iTween.StopByName(tweenName);
				mSwiped = true;
			}
			
			Vector2 dv = gesture.position - gesture.startPosition;
			Vector2 rotateAngle;
			rotateAngle.x = CalcRotateAngle(gesture.deltaPosition.x, dv.x, gesture.actionTime);
			rotateAngle.y = CalcRotateAngle(gesture.deltaPosition.y, dv.y, gesture.actionTime);
			// Horizontal drag spins around the local Y axis; vertical drag tilts around the world
			// X axis.
			mCacheUICamTrans.Rotate(0,-rotateAngle.x,0);
			mCacheUICamTrans.Rotate(rotateAngle.y,0,0, Space.World);
		}

		float CalcRotateAngle(float dv, float ov, float gt)
		{
			// The frame delta is damped by total drag distance and gesture time. With dv=10, ov=4
			// and gt=1: 10/5 = 2, then 2/2 = 1, times the default 0.15 gives 0.15 degrees.
			float angle = dv / (Mathf.Abs(ov) + 1);
			float da = angle / (1 + gt);
			return da * m_3DFactor;
		}
		
#region skill display ================
		UI_ProgressSkillButton mSkillButtonProgress;
		public void SetSkillButtonProgress(UI_ProgressSkillButton o)
		{
			mSkillButtonProgress = o;
		}
		
		public void GetSkillMpEffect(Vector3 pos, int n)
		{
			if(mSkillButtonProgress)
			{
				mSkillButtonProgress.CreateEffect(pos, n);
				// The effect is created for any change, but the "+n" label only for gains.
				if (n > 0)
				{
					UI_LabelTipManager.Show(string.Format("+{0}", n), pos, Color.blue);
				}
			}
		}
#endregion ==============
		void OnApplicationQuit()
		{
			// Quitting the application wipes saved level progress.
			LevelManager.Instance.ProgressInfo.Clear();
		}

#region touch control ==============
		void RegistEasyTouch()
		{
			Camera targetCam = GetComponentInChildren<Camera>();
			EasyTouch eachCamTouch = GameObject.FindObjectOfType<EasyTouch>();
			// Adds this UI's child camera to the scene's EasyTouch, then starts with TapForceMove
			// set to false.
			UtilUI.AddUICamera(eachCamTouch, targetCam);
			SetUXMode(false);
		}
		
		void UnRegistEasyTouch()
		{
		}
		public UILabel m_UXLabel;
		
		public void ChangeUXMode()
		{
			OnChangeUXMode();
		}
		
		void SetUXMode(bool bNew)
		{
			OnSetUXMode(bNew);
		}
		
		void OnChangeUXMode()
		{
			// Toggle: when TapForceMove is true it becomes false, otherwise true, and the label
			// follows.
			bool bForceMode = UI_Mode.TapForceMove;
			if (bForceMode)
			{//-->将变成攻击模式
				SetUXMode(false);
			}
			else
			{
				SetUXMode(true);
			}
		}
		
		void OnSetUXMode(bool bNew)
		{
			UI_Mode.TapForceMove = bNew;
			if (m_UXLabel)
			{
				if (bNew)
				{
					m_UXLabel.text = "Tap:FM";
				}
				else
				{
					m_UXLabel.text = "Tap:MA";
				}
			}
		}
#endregion
		
		public void SetTopInfo(string text)
		{
		}
		
		public void ShowTop(string text)
		{
		}
		void HandleOnFollowCallback(bool toShow)
		{
			// The XOR skips SetActive when the follow indicator already matches the requested
			// state.
			if (m_CameraFollow && m_CameraFollow.activeSelf ^ toShow)
			{
				m_CameraFollow.SetActive(toShow);
			}
		}
		
		public Transform TeamIconRoot;
		Transform mCacheUISetFlagTrans;
		public GameObject m_CameraFollow;
		
		public static bool IsShowHp {
			get {
				return  SiegePrefs.IsShowHp;
			}
		}
		
		public Action OnTopPanelCallback = () => { };
	}
}
