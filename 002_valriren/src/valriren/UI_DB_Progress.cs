/*
 * Shows the timed build or upgrade bar over a unit, with the remaining time, the diamond cost of
 * skipping it, and a confirm panel to speed it up or cancel. Show sets the icon and calls SetUI,
 * which reads the total and start time from the unit's cache data. If the time is already up it
 * finishes at once; otherwise it registers the progress and ticks UpdateUI every second. Each tick
 * saves the elapsed seconds and finishes through Done once the total is reached. FocusOnUnit and
 * LostFocus switch between an enlarged layout with confirm buttons and a compact one, and
 * regaining app focus reruns SetUI to catch up.
 */
using System;
using UnityEngine;
using valriren.UI.Defense;
using valriren.Guide;

namespace valriren
{
	public class UI_DB_Progress : MonoBehaviour
	{
		/// <summary>
		/// Empty default so Done can invoke it with no subscribers.
		/// </summary>
		public Action OnProgressDone = delegate() {
		};

		public AttachUIToObject m_attach;
		public UISlider m_slider;
		public UISprite m_sprite;
		public UISprite m_bgSprite;
		public UISprite m_iconSprite;
		public UISprite m_iconBgSprite;
		public UILabel m_timeLabel;
		public UILabel m_diamondLabel;
		public UILabel m_nameLabel;

		UI_Defense mDefenesUI;
		BaseUnit mUnit;
		int mTotalTime;
		DateTime mStartTime;
		public GameObject m_confirmGO;
		public UIButton m_yesButton;
		public UIButton m_noButton;
		UI_DBAlertBuyTime mAlert;

		void Awake() {
			// confirm
			InitConfirmUI();
		}
		
		void Start ()
		{
			mDefenesUI = UI_Defense.Instance;
			mDefenesUI.m_buildingListPanel.OnBuildingsPanelShow += HandleOnBuildingsPanelShow;
		}

		void OnDestroy ()
		{
			TerminateConfirmUI();
			mDefenesUI.m_buildingListPanel.OnBuildingsPanelShow -= HandleOnBuildingsPanelShow;
		}

		void CancelUpdate() {
			CancelInvoke("UpdateUI");
		}

		void StartUpdate() {
			// The first tick comes after one second, then every second; SetUI cancels before
			// starting so only one repeat runs.
			InvokeRepeating("UpdateUI", 1f, 1f);
		}

		int passTime {
			// Whole seconds since the start time, floored at 0 if the clock reads earlier than the
			// start.
			get { return Mathf.Max(0, UtilTime.Seconds(mStartTime, UtilTime.Now)); }
		}

		void UpdateUI() {
			int passTime = this.passTime;
			// save to DB
			DefenseManager.Instance.progressTime = passTime;
			
			// With a total of 60 and 15 passed, the label shows 45 remaining, the slider is 0.25
			// and the diamond cost is for 45 seconds.
			m_timeLabel.text = UtilTime.RemainTimeString(Mathf.Clamp(mTotalTime - passTime, 0, mTotalTime));
			m_slider.value = Mathf.Clamp01((float)passTime / mTotalTime);
			m_diamondLabel.text = UtilDiamond.CostOfTime(mTotalTime - passTime).ToString();

			if (mTotalTime <= passTime) {
				// finish building
				DefenseManager.Instance.FinishNormally(mUnit);	
				Done();
			}
		}

		/// <summary>
		/// The unit is notified through ProgressDone before mUnit is cleared, and the touch state
		/// is saved last.
		/// </summary>
		public void Done() {
			CancelUpdate();
			if (mAlert) {
				mAlert.CloseImmediatly();
			}
			OnProgressDone();
			mUnit.ProgressDone();

			gameObject.SetActive(false);

			DefenseManager.Instance.ClearProgress();
			mUnit = null;

			UI_TouchOnDefense.Instance.Save();
		}

		/// <summary>
		/// Reverts the progress through the manager and the unit, clears the touch selection and
		/// hides, without firing OnProgressDone or saving.
		/// </summary>
		public void Cancel() {
			CancelUpdate();
			DefenseManager.Instance.CancelProgress(mUnit);

			UI_TouchOnDefense.Instance.CurrentUnit = null;
			mUnit.ProgressCancel();
			
			gameObject.SetActive(false);
			mUnit = null;
		}

		void SetUI(BaseUnit u) {
			// A unit already set means the timer runs (OnApplicationFocus); Done ends it as a tick
			// would.
			bool running = mUnit;
			mUnit = u;
			mTotalTime = u.cacheData.totaltime;
			mStartTime = mUnit.cacheData.buildStartAt;
			// A total of 0 always ends here because elapsed is never negative, so UpdateUI below
			// never divides by zero.
			if (mTotalTime <= passTime) {
				// if finished when app destroyed
				DefenseManager.Instance.FinishNormally(mUnit);	
				if (running) {
					Done();
					return;
				}
				// Not running yet: the unit is told directly and released, without Done's event,
				// alert close or save.
				mUnit.ProgressDone();
				mUnit = null;
				return;
			}
			m_attach.SetAttachObject(u.gameObject);
			// save to DB	
			DefenseManager.Instance.StartProgress(mUnit);
			// Starts in the compact layout; mUnit is already u, so the check in LostFocus passes.
			LostFocus(mUnit);
			gameObject.SetActive(true);
			// Immediate refresh, since the repeating tick only starts after a second.
			UpdateUI();

			// Start update ;
			CancelUpdate();
			StartUpdate();
		}

		public void Show( BaseUnit u,  bool isBuild = true ) {
			if (isBuild) {
				m_iconSprite.spriteName = "icon_build";
			}else {
				m_iconSprite.spriteName = "icon_upgrade";
			}
			SetUI(u);
		}


		/* confirm to build panel */
		public void FocusOnUnit(BaseUnit b) {
			// Only the unit in progress responds. The enlarged layout moves the bar to -20, grows
			// the icon to 0.8 and shows the unit name with its level.
			if (b != mUnit)
				return;
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}

			ShowConfirm();
			m_attach.worldOffset.y = -20f;

			m_iconSprite.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			m_nameLabel.gameObject.SetActive(true);
			m_nameLabel.text = UtilLocalization.GetDisplayName(b.unitID)+ " " + UtilLocalization.GetDisplayName("Lv") + 
				b.level.ToString();

			GuideController.Instance.CheckBuildInstant(b.unitID, this);
		}

		public void LostFocus(BaseUnit b) {
			if (b != mUnit)
				return;
			HideConfirm();
			if (mUnit) {
				// The compact bar sits 70 below hpCenter height, so hpCenter.y 100 gives an offset
				// of 30.
				m_attach.worldOffset.y = mUnit.ui.hpCenter.y - 70f;
			}

			m_iconSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			m_nameLabel.gameObject.SetActive(false);
		}

		public void HideFocus(BaseUnit b) {
			// Hides the bar without clearing the unit or the progress.
			if (b != mUnit)
				return;
			// hide when build panel is opened.
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
		}

		void OnApplicationFocus(bool isFocus) {
			// Reruns SetUI so time passed while unfocused is applied. Because mUnit is already
			// set, SetUI finishes through Done if the time ran out.
			if (isFocus && mUnit) {
				SetUI(mUnit);
			}
		}

		void InitConfirmUI() {
			EventDelegate.Add(m_yesButton.onClick, OnBuildYes);
			EventDelegate.Add(m_noButton.onClick, OnBuildNo);
		}

		void TerminateConfirmUI() {
			EventDelegate.Remove(m_yesButton.onClick, OnBuildYes);
			EventDelegate.Remove(m_noButton.onClick, OnBuildNo);
		}

		void HandleOnBuildingsPanelShow (bool b, DefenseBuildingType type)
		{
			// Opening the building list returns the bar to its compact layout.
			if (b) {
				LostFocus(mUnit);
			}
		}

		/// <summary>
		/// Keeps the alert so Done can close it if the timer ends first; both callbacks drop the
		/// reference.
		/// </summary>
		void OnBuildYes() {
			// show alert
			mAlert = UI_DBAlertBuyTime.Show(mUnit, UIDBPropsAlertType.EndProgress,
				(u)=>{
					mAlert = null;
				},(u)=>{
					mAlert = null;
				});
		}

		void OnBuildNo() {
			UI_DBAlertCancel.Show(mUnit);
		}

		void ShowConfirm() {
			m_confirmGO.SetActive(true);

		}

		void HideConfirm() {
			m_confirmGO.SetActive(false);
		}


	}
}
