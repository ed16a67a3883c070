/*
 * Runs the action bar shown over a focused building in the defense scene. Show picks the layout:
 * entrance buildings get the three-button bar with Open, smelter resource buildings get it with
 * Collect, and all others get the two-button info and upgrade bar. Show subscribes
 * UpdateUpgradeButtons to the unit's OnUpgradeCallback and Hide removes it, so the two calls are
 * meant to be paired. Entrance actions come from a lazily built table from unit ID to handler. The
 * school field and tech center handlers register one-shot close callbacks that refresh the upgrade
 * buttons.
 */
using valriren.UI.Defense;
using valriren.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using valriren.Guide;

namespace valriren
{
    public class UI_DB_FocusOn : UI_DB_PopupUI
    {
        /// <summary>
        /// Buttons whose names start with 3 belong to the three-button bar under m_3BtnsGO; the
        /// others belong to the two-button bar under m_2BtnsGO.
        /// </summary>
        public UIButton m_infoButton;
        public UIButton m_upgradeButton;
        public UIButton m_3infoButton;
        public UIButton m_3upgradeButton;

        public UIButton m_3openButton;
        public GameObject m_2BtnsGO;
        public GameObject m_3BtnsGO;

        public UIButton m_3ResourceButton;
        public UISprite m_resourceIconSprite;

        public UILabel m_nameLabel;

        public UITweener[] m_tweeners;

        /// <summary>
        /// Wraps both upgrade buttons so they are toggled together; it is created on first use and
        /// set to null in Terminate.
        /// </summary>
        List<ButtonItem> mUpgradeButtons;

        /// <summary>
        /// Set only while a smelter is shown; Update and OnCollect act on it, and Show and Hide
        /// clear it.
        /// </summary>
        ResourceBuilding mResourceBuilding;

        /// <summary>
        /// Maps entrance building IDs to the method that opens their screen.
        /// </summary>
        Dictionary<UnitIDEnum, System.Action<Building>> mEntranceBuildingItems;

        public UI_DB_FocusOn ()
        {
        }

        #region implemented abstract members of UIDBPopup
        /// <summary>
        /// The info and upgrade buttons of both bars share the same handlers; Open and Collect
        /// exist only on the three-button bar.
        /// </summary>
        protected override void Init ()
        {
            base.Init ();
            EventDelegate.Add (m_infoButton.onClick, new EventDelegate.Callback (OnDisplayInfo));
            EventDelegate.Add (m_upgradeButton.onClick, new EventDelegate.Callback (OnUpgrade));
            EventDelegate.Add (m_3infoButton.onClick, new EventDelegate.Callback (OnDisplayInfo));
            EventDelegate.Add (m_3upgradeButton.onClick, new EventDelegate.Callback (OnUpgrade));
            EventDelegate.Add (m_3openButton.onClick, new EventDelegate.Callback (OnOpen));
            EventDelegate.Add (m_3ResourceButton.onClick, new EventDelegate.Callback (OnCollect));
        }

        /// <summary>
        /// Removes each registration made in Init before the base class tears down.
        /// </summary>
        protected override void Terminate ()
        {
            mUpgradeButtons = null;
            EventDelegate.Remove (m_infoButton.onClick, new EventDelegate.Callback (OnDisplayInfo));
            EventDelegate.Remove (m_upgradeButton.onClick, new EventDelegate.Callback (OnUpgrade));
            EventDelegate.Remove (m_3infoButton.onClick, new EventDelegate.Callback (OnDisplayInfo));
            EventDelegate.Remove (m_3upgradeButton.onClick, new EventDelegate.Callback (OnUpgrade));
            EventDelegate.Remove (m_3openButton.onClick, new EventDelegate.Callback (OnOpen));
            EventDelegate.Remove (m_3ResourceButton.onClick, new EventDelegate.Callback (OnCollect));
            base.Terminate ();
        }

        void Update ()
        {
            if (mResourceBuilding != null) {
                // Checked every frame, so Collect greys out while storage is below 1 and comes
                // back once storage reaches 1 again.
                SetResourceButtonDisabled (mResourceBuilding.currentResStorage < 1);
            }
        }

        void OnCollect ()
        {
            if (mResourceBuilding == null) {
                return;
            }
            mResourceBuilding.DoCollectByCollectButton ();
            // Disabled at once after collecting; the next Update recomputes the state from the
            // remaining storage.
            SetResourceButtonDisabled (true);
        }

        void SetResourceButtonDisabled (bool bDisabled)
        {
            // Each reference is checked on its own, so an unassigned button or sprite is skipped.
            if (m_3ResourceButton) {
                m_3ResourceButton.disabled = bDisabled;
            }
            if (m_resourceIconSprite) {
                m_resourceIconSprite.disabled = bDisabled;
            }
        }

        void OnDisplayInfo ()
        {
            UI_DBAlertBuilding.ShowDetail (mUnit);
        }

        void OnUpgrade ()
        {
            UI_DBAlertBuilding.ShowUpgrade (mUnit);
        }

        public void OnOpen ()
        {
            ShowEntrance ((object)mUnit as Building);
            if (mResourceBuilding) {
                mResourceBuilding.DoCollectByCollectButton ();
            }
        }

        public void Show (BaseUnit b)
        {
            // The label joins the localized unit name, a space, the localized Lv text and the
            // level number.
            m_nameLabel.text = UtilLocalization.GetDisplayName (b.unitID) + " " + UtilLocalization.GetDisplayName ("Lv") + b.level.ToString ();
            // Cleared first so a smelter shown earlier does not keep driving Update when another
            // building is shown.
            mResourceBuilding = null;
            if (IsEntranceBuilding ((object)b as Building)) {
                m_3ResourceButton.gameObject.SetActive (false);
                m_3openButton.gameObject.SetActive (true);
                ShowButton2UI (false);

            } else {
                ResourceBuilding resB = (object)b as ResourceBuilding;
                if (resB && resB.isSmelter) {
                    m_3openButton.gameObject.SetActive (false);
                    m_3ResourceButton.gameObject.SetActive (true);
                    ShowButton2UI (false);
                    mResourceBuilding = resB;
                    if (SiegeConfig.ResourcesInfo.ContainsKey (resB.resourceType)) {
                        m_resourceIconSprite.spriteName = SiegeConfig.ResourcesInfo [resB.resourceType].icon;
                    } else {
                        UniLog.LogError ("Resource[type=" + resB.resourceType + "] icon NOT FOUND !!!");
                    }
                } else {
                    ShowButton2UI (true);
                }
            }
            // UpdateUpgradeButtons runs after the layout is chosen because it reads which bar is
            // active to place the buttons.
            ShowUI (b);
            UpdateUpgradeButtons (b);
           
            if (mUnit) {
                mUnit.OnUpgradeCallback += UpdateUpgradeButtons;
            }

            // Every assigned tween restarts from its beginning, so the bar animates in on each
            // Show; null entries are skipped.
            for (int i = 0, n = m_tweeners.Length; i < n; i++) {
                if (m_tweeners [i]) {
                    m_tweeners [i].ResetToBeginning ();
                    m_tweeners [i].PlayForward ();
                }
            }
        }

        void ShowButton2UI (bool Show2)
        {
            m_3BtnsGO.gameObject.SetActive (!Show2);
            m_2BtnsGO.gameObject.SetActive (Show2);
        }

        public void Hide ()
        {
            if (mUnit) {
                mUnit.OnUpgradeCallback -= UpdateUpgradeButtons;
            }
            HideUI ();
            mResourceBuilding = null;
        }

        #endregion

        /// <summary>
        /// Trap buildings never show upgrade buttons; other units follow ShouldUpgrade. The enabled
        /// flag of m_3upgradeButton then sets the spacing. The three-button bar uses x = -100, 0,
        /// 100 with upgrade and -50, 50 without it. The two-button bar uses -50, 50 or centres info
        /// at 0. Open and Collect share one slot because only one of them is active.
        /// </summary>
        public void UpdateUpgradeButtons (BaseUnit b)
        {
            if (b == null) {
                return;
            }

            if (mUpgradeButtons == null) {
                mUpgradeButtons = new List<ButtonItem> ();
                mUpgradeButtons.Add (new ButtonItem (m_upgradeButton));
                mUpgradeButtons.Add (new ButtonItem (m_3upgradeButton));
            }

            bool btnState = true;
            if (b.DefenseType == DefenseBuildingType.Trap) {
                btnState = false;
            } else {
                btnState = b.ShouldUpgrade;
            }
            foreach (var item in mUpgradeButtons) {
                item.Enabled = btnState;
                item.Visible = btnState;
            }
            if (m_3BtnsGO.activeSelf) {
                if (m_3upgradeButton.enabled) {
                    SetPositionX (m_3infoButton.transform, -100);
                    SetPositionX (m_3upgradeButton.transform, 0);
                    SetPositionX (m_3openButton.transform, 100);
                    SetPositionX (m_3ResourceButton.transform, 100);
                } else {
                    SetPositionX (m_3infoButton.transform, -50);
                    SetPositionX (m_3openButton.transform, 50);
                    SetPositionX (m_3ResourceButton.transform, 50);
                }
            } else {
                if (m_3upgradeButton.enabled) {
                    SetPositionX (m_infoButton.transform, -50);
                    SetPositionX (m_upgradeButton.transform, 50);
                } else {
                    SetPositionX (m_infoButton.transform, 0);
                }
            }
        }

        void SetPositionX (Transform trans, float x)
        {
            Vector3 localPos = trans.localPosition;
            localPos.x = x;
            trans.localPosition = localPos;
        }

        void InitEntranceBuildingItems ()
        {
            // The table is built on the first call and reused afterwards.
            if (mEntranceBuildingItems != null) {
                return;
            }
            mEntranceBuildingItems = new Dictionary<UnitIDEnum, System.Action<Building>> ();
            mEntranceBuildingItems.Add (UnitIDEnum.US_Outpost, ShowOutpost);
            mEntranceBuildingItems.Add (UnitIDEnum.US_Schoolfield, ShowSchoolfield);
            mEntranceBuildingItems.Add (UnitIDEnum.US_MilitaryAcademy, ShowMilitaryAcademy);
            mEntranceBuildingItems.Add (UnitIDEnum.US_TechCenter, ShowTechCenter);
        }

        bool IsEntranceBuilding (Building b)
        {
            if (b == null) {
                return false;
            }
            InitEntranceBuildingItems ();
            return mEntranceBuildingItems.ContainsKey (b.unitID);
        }

        void ShowEntrance (Building b)
        {
            if (b == null) {
                return;
            }
            InitEntranceBuildingItems ();
            // IDs not in the table do nothing.
            if (mEntranceBuildingItems.ContainsKey (b.unitID)) {
                mEntranceBuildingItems [b.unitID] (b);
            }
        }

        void ShowOutpost (Building b)
        {
            mDefenseUI.m_outpostEditor.Show (b);
        }

        void ShowSchoolfield (Building b)
        {
            MilitaryAssignmentMgr.GetInstance ().InitUI (false, UI_Defense.Instance.gameObject);
            // Subscribed each time the school field opens; HandleOnBarracksClosed removes itself,
            // so it fires once per opening.
            BarracksCtrller.Instance.OnClosed += HandleOnBarracksClosed;
        }

        void ShowMilitaryAcademy (Building b)
        {
            UniLog.Log ("============ Show military academy ================");
            var academyCtrller = MilitaryAcademyCtrller.Instance;

            // The academy controller is handed to the manager before its own InitUI runs; no close
            // handler is registered for this screen.
            TeamLeaderLevelUpMgr.GetInstance ().SetUI (academyCtrller);
            academyCtrller.InitUI ();
        }

        void ShowTechCenter (Building b)
        {
            UniLog.Log ("=================== Show Tech Center ===================");
            var techCenterCtrller = TechCenterCtrller.Instance;

            TechLevelUpMgr.GetInstance ().SetUI (techCenterCtrller);
            techCenterCtrller.InitUI ();
            // Subscribed after the tech screen is set up; HandleOnTechCenterClosed unsubscribes
            // itself when it fires.
            TechLevelUpMgr.GetInstance ().OnClosed += HandleOnTechCenterClosed;
        }

        void HandleOnTechCenterClosed ()
        {
            // Refreshes only if a tech center is still the focused unit, so its upgrade buttons
            // match any change made while the screen was open.
            if (mUnit && mUnit.unitID == UnitIDEnum.US_TechCenter) {
                UpdateUpgradeButtons (mUnit);
            }

            TechLevelUpMgr.GetInstance ().OnClosed -= HandleOnTechCenterClosed;
        }


        void HandleOnBarracksClosed ()
        {
            // Same one-shot refresh as the tech center handler, applied when the focused unit is a
            // school field.
            if (mUnit && mUnit.unitID == UnitIDEnum.US_Schoolfield) {
                UpdateUpgradeButtons (mUnit);
            }

            BarracksCtrller.Instance.OnClosed -= HandleOnBarracksClosed;

            /// 引导第一场战斗，点击兵营后
            GuideController.Instance.ActiveIfPossible(GuideIDEnum.FirstBattle);
            GuideController.Instance.CheckGuide(GuideIDEnum.FirstBattle, UI_Defense.Instance);
        }
    }
}
