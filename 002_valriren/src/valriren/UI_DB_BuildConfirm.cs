/*
 * Confirmation popup for placing a defense building. Show stores a unit and a callback. The yes
 * button then goes through a cost dialog, or a buy-time alert when building is already in
 * progress. Each outcome reports through the callback with true (build) or false (cancel), hides
 * the popup and clears the callback.
 */
using UnityEngine;
using System;
using valriren.UI.Defense;

namespace valriren
{
    public class UI_DB_BuildConfirm : UI_DB_PopupUI
    {
        //はい　いいえ ボタン
        public UIButton m_yesButton;
        public UIButton m_noButton;

        /// <summary>
        /// Set by Show only when a unit is present, and cleared after each yes or no answer.
        /// </summary>
        private System.Action<BaseUnit, bool> mCallback;

        public override void UpdateUI(bool bValidArea)
        {
            if (!gameObject.activeSelf)
                return;
			
			// The black colour marks an invalid placement area, and disabling the button stops
			// clicks there.
			this.m_yesButton.defaultColor = bValidArea ? Color.white : Color.black;
			this.m_yesButton.enabled = bValidArea;
        }

        protected override void Init()
        {
            base.Init();

            //EventDelegate
            //はい ボタンのイベント
            EventDelegate.Add(this.m_yesButton.onClick, this.OnBuildYes);
			
            //いいえ   ボタンのイベント
            EventDelegate.Add(this.m_noButton.onClick, this.OnBuildNo);

            if (UI_Defense.Instance)
            {
                // Opening the buildings list panel counts as answering no, which cancels the
                // pending placement. The handler is added in Init and removed in Terminate.
                UI_Defense.Instance.m_buildingListPanel.OnBuildingsPanelShow += HandleOnBuildingsPanelShow;
            }
        }

        protected override void Terminate()
        {
            if (UI_Defense.Instance)
            {
                UI_Defense.Instance.m_buildingListPanel.OnBuildingsPanelShow -= HandleOnBuildingsPanelShow;
            }
			
		
            //はい ボタンのイベント
            EventDelegate.Remove(this.m_yesButton.onClick, this.OnBuildYes);
			
            //いいえ ボタンのイベント
            EventDelegate.Remove(this.m_noButton.onClick, this.OnBuildNo);
			
            base.Terminate();
        }

        void HandleOnBuildingsPanelShow(bool b, DefenseBuildingType type)
        {
            if (b)
            {
                OnBuildNo();
            }
        }

        private void OnBuildYes()
        {
            if (mUnit)
            {
                // A unit with no build time goes straight to the cost check. Otherwise, if a build
                // is already in progress, the buy-time alert is shown first, and confirming it
                // skips the cost dialog.
                if (mUnit.BuildTime <= 0)
                {
                    StartToBuildWithCheck(mUnit);
                }
                else
                {
                    if (DefenseManager.Instance.isProgressing)
                    {
                        UI_DBAlertBuyTime.Show(mUnit, UIDBPropsAlertType.BusyToBuild, StartToBuild, NotBuild);
                    }
                    else
                    {
                        StartToBuildWithCheck(mUnit);
                    }
                }
            }
        }

        private void StartToBuildWithCheck(BaseUnit b)
        {
            // The cost dialog has quantity 1 and a localized description that includes the unit's
            // display name. Confirming calls StartBuild and cancelling calls NotBuild.
            UI_DB_CostRes.Show(b, 1,
                    string.Format(UtilLocalization.GetContent("txt_ui_Buybuild_desc"), UtilLocalization.GetDisplayName(b.unitID)),
                                   StartBuild, NotBuild);
        }

        private void StartToBuild(BaseUnit b)
        {
            StartBuild(b.cacheData.diamond);
        }

        private void StartBuild(int diamond)
        {
            // StartBuild does not use the diamond amount. The callback runs before the popup
            // hides.
            mCallback(mUnit, true);
            HideUI();

            mCallback = null;
        }

        /// <summary>
        /// There are two NotBuild overloads so that both dialog cancel signatures lead to
        /// OnBuildNo.
        /// </summary>
        private void NotBuild()
        {
            OnBuildNo();
        }

        private void NotBuild(BaseUnit u)
        {
            OnBuildNo();
        }

        private void OnBuildNo()
        {
            // The callback runs only when a unit is set, but the popup hides in every case.
            if (mUnit)
            {
                mCallback(mUnit, false);
            }
            HideUI();

            mCallback = null;
        }

        public void Show(bool toShow)
        {
            gameObject.SetActive(toShow);
        }

        public void Show(BaseUnit unit, System.Action<BaseUnit, bool> callback)
        {
            ShowUI(unit);
            if (mUnit)
            {

                mCallback = callback;
            }

            // After showing, the guide controller is given the unit ID and this popup.
            valriren.Guide.GuideController.Instance.CheckBuildConfirm(this.mUnit.unitID, new object[] { this });
        }

        public void Hide()
        {
            // Hiding from outside is treated as declining the build.
            OnBuildNo();
        }
    }
}
