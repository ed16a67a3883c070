/*
 * Edits which team leader guards an outpost building and the patrol route that leader follows.
 * Show stores the building, hides the main defense UI and activates this object. Activation
 * triggers OnEnable, which fills the leader list and restores the saved leader and route. Choosing
 * a leader arrives through the static OnSelectItem event, which swaps the defending leader and
 * rebuilds the list. Save writes the route and leader into the building's cache, sends the change
 * request, spawns the team in the scene and returns to the defense UI.
 */
using valriren.Guide;
using valriren.UI;
using valriren.UI.Framework;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren {
    public class UI_DB_OutpostEditor : UIWrapList {
        public UIButton m_saveButton;
        public UIButton m_teamLeaderButton;
        public UIButton m_showListButton;
        public UIButton m_hideListButton;
        public UISprite m_ranksprite;
        public UISprite m_headSprite;
		public UI_DB_OutpostUnits m_units;

        public UIScrollView m_scrollView;
        public UIGrid m_grid;

        public UITweener[] m_tweeners;

        public UILabel[] m_tipLabels;
        /// <summary>
        /// True while the tip panel is shown; it flips only when the tip tween finishes, not when
        /// the button is pressed.
        /// </summary>
        private bool bTipShow = true;
        public UIButton m_tipButton;
        public TweenPosition m_tipTween;

        UI_Defense mDefenseUI;
        UI_TouchOnOutpostPoint mTouchHandler;

        /// <summary>
        /// A copy of DefenseManager's outpost teams that backs the wrap list; InitList refills it.
        /// </summary>
        List<UIDBOutpostTeam> mDataList;

        Building mBuilding;
        /// <summary>
        /// The first list item bound by UpdateItem, kept as the target for the choose-team-leader
        /// guide.
        /// </summary>
        UI_DB_OutpostTeamLeaderItem guideItem = null;
        #region protected region
        protected override void OnAwake ()
        {
            base.OnAwake ();
            EventDelegate.Add (m_saveButton.onClick, OnSaved);
            EventDelegate.Add (m_teamLeaderButton.onClick, OnShowList);
            EventDelegate.Add (m_showListButton.onClick, OnShowList);
            EventDelegate.Add (m_hideListButton.onClick, OnHideList);
            mDataList = new List<UIDBOutpostTeam> ();
            
            m_scrollView.disableDragIfFits = true;

            InitTips ();
        }

        protected override void OnStart ()
        {
            base.OnStart ();
            // OnSelectItem is static, so this subscription is not tied to any list item and stays
            // until OnDestroy removes it.
            UI_DB_OutpostTeamLeaderItem.OnSelectItem += HandleOnSelectItem;
        }

        void OnEnable ()
        {
            // OnEnable can also run before Show has set a building; in that case there is nothing
            // to load.
            if (mBuilding == null) {
                return;
            }
            InitList ();
            TeamLeaderID id = mBuilding.cacheData.outpost.teamLeaderId;
            // A leader ID of 0 means no leader is assigned, so the list opens for choosing one;
            // otherwise the list closes.
            if (id == 0) {
                OnShowList ();
            } else {                
                OnHideList ();
                //清除Unit, 显示static unit icon
                LevelSingleton<DefenseSceneManager>.Instance.ClearTeam (id);
            }
            SetTeamLeaderUI (id);

            // The touch handler is looked up once under DefenseManager, then pointed at this
            // building and enabled for route editing.
            if (mTouchHandler == null) {
                mTouchHandler = DefenseManager.Instance.GetComponentInChildren<UI_TouchOnOutpostPoint> ();
            }
            if (mTouchHandler) {
                mTouchHandler.SetOutpostBuilding (mBuilding);
                mTouchHandler.enabled = true;
            }
        }

        void OnDestroy ()
        {
            EventDelegate.Remove (m_saveButton.onClick, OnSaved);
            EventDelegate.Remove (m_showListButton.onClick, OnShowList);
            EventDelegate.Remove (m_teamLeaderButton.onClick, OnShowList);
            EventDelegate.Remove (m_hideListButton.onClick, OnHideList);

            TerminateTips ();

            UI_DB_OutpostTeamLeaderItem.OnSelectItem -= HandleOnSelectItem;
        }

        void OnSaved ()
        {

            // The route is read from the on-screen markers. The outpost entry is tagged with the
            // building's id and index and the Patrol command before the change request is sent.
            mBuilding.cacheData.outpost.route = mBuilding.ui.outpostPoints.Points;
            mBuilding.cacheData.outpost.id = mBuilding.cacheData.id;
            mBuilding.cacheData.outpost.index = mBuilding.cacheData.index;
            mBuilding.cacheData.outpost.command = TeamCommandType.Patrol;

            //保存修改到Cache。
            DefenseManager.Instance.ChangeOutpostTeamRequest (mBuilding.cacheData.outpost);
            UI_TouchOnDefense.Instance.CurrentUnit = null;
            //创建Unit，展示在关卡里面
            LevelSingleton<DefenseSceneManager>.Instance.CreateTeam (mBuilding, PlayerTag.Player.ToString ());
            // After saving, the markers are hidden and the building's leader marker is updated.
            // The editor then closes, and touch input returns to the defense scene.
            mBuilding.ui.outpostPoints.Show (false);
            mBuilding.ui.outpostPoints.SetLeader (mBuilding.cacheData.outpost);
            gameObject.SetActive (false);
            mDefenseUI.Show ();
            UI_TouchOnDefense.Instance.enabled = true;
            if (mTouchHandler) {
                mTouchHandler.enabled = false;
            }

        }

        void OnShowList ()
        {
            // Each tween is rewound and its factor zeroed, so the list always slides in from the
            // start, even when a reverse was halfway through.
            for (int i = 0, n = m_tweeners.Length; i < n; i++) {
                m_tweeners [i].ResetToBeginning ();
                m_tweeners [i].tweenFactor = 0;
                m_tweeners [i].PlayForward ();
            }
        }

        void OnHideList ()
        {
            for (int i = 0, n = m_tweeners.Length; i < n; i++) {
                // Reverse plays back from wherever each tween currently is.
                m_tweeners [i].PlayReverse ();
            }
        }
        #endregion

        #region public function
        public void Show (Building b)
        {
            if (mDefenseUI == null) {
                mDefenseUI = UI_Defense.Instance;
            }
            // mBuilding is set before SetActive(true) so that OnEnable, which runs during
            // activation, sees the new building.
            mBuilding = b;
            UI_TouchOnDefense.Instance.CurrentUnit = null;
            mDefenseUI.Hide ();
            enabled = true;
            gameObject.SetActive (true);
            // Scene touch handling stays off while the editor is open; OnSaved turns it back on.
            UI_TouchOnDefense.Instance.enabled = false;
            UpdateTipText ();
        }

        void SetTeamLeaderUI (TeamLeaderID id)
        {
            TeamLeader leader = DefenseManager.Instance.GetTeamLeader (id);
            if (leader == null) {
                // With no leader, the empty head icon is shown and the route markers are hidden.
                m_headSprite.spriteName = "icon_leader_empty";
				m_units.Show(null);
                mBuilding.ui.outpostPoints.Show (false);
            } else {
                m_headSprite.spriteName = leader.icon;
                m_units.Show (leader);			
                List<Vector2> pointList = mBuilding.cacheData.outpost.route;
                // Saved route point i moves marker i, so the markers keep the stored order.
                for (int i = 0, n = pointList.Count; i < n; i++) {
                    mBuilding.ui.outpostPoints.SetPosition (i, pointList [i]);
                }
                mBuilding.ui.outpostPoints.SetLeader (leader, mBuilding.cacheData.outpost.command);
                mBuilding.ui.outpostPoints.Show (true);
            }
        }

        void HandleOnSelectItem (UIDBOutpostTeam item)
        {
            // The current marker route is kept before the switch so the new leader inherits it.
            mBuilding.cacheData.outpost.route = mBuilding.ui.outpostPoints.Points;
            // The previous leader's team is cleared and its defend flag dropped. The new leader is
            // then stored and flagged as defending.
            DefenseManager.Instance.CleartOuputTeam (mBuilding.cacheData.outpost.teamLeaderId);
            GameMgr.Data.leaderData.SetDefend (mBuilding.cacheData.outpost.teamLeaderId, false);
            mBuilding.cacheData.outpost.teamLeaderId = item.TeamLeader.teamLeaderID;
            GameMgr.Data.leaderData.SetDefend (mBuilding.cacheData.outpost.teamLeaderId, true);
            item.Building = mBuilding;
            SetTeamLeaderUI (mBuilding.cacheData.outpost.teamLeaderId);
            OnHideList ();

            InitList ();

            GuideController.Instance.CheckGuide (GuideIDEnum.US_Outpost_SaveAndExit, this);
        }
        #endregion

        #region private function
        void InitList ()
        {
            // Clears the grid and the data copy, refills the data from DefenseManager and reloads
            // the list, then checks the guide.
            UtilUI.ClearGrid (m_grid);
            mDataList.Clear ();
            List<UIDBOutpostTeam> dataList = DefenseManager.Instance.GetOutpostTeams;
            mDataList.AddRange (dataList);
            ReloadData ();
            ResetPosition ();
            StartGuide ();
        }

        void UpdateTipText ()
        {
            for (int i = 0, n = m_tipLabels.Length; i < n; i++) {
                // Label i reads the localized key US_Outpost_tips_{i+1}, so the first label uses
                // US_Outpost_tips_1.
                m_tipLabels [i].text = UtilLocalization.GetDisplayName (string.Format ("US_Outpost_tips_{0}", i + 1));
            }
           
        }

        void InitTips ()
        {
            EventDelegate.Add (m_tipButton.onClick, OnHideTip);
            EventDelegate.Add (m_tipTween.onFinished, OnTipTweenEnd);
        }

        void TerminateTips ()
        {
            EventDelegate.Remove (m_tipButton.onClick, OnHideTip);
            EventDelegate.Remove (m_tipTween.onFinished, OnTipTweenEnd);
        }

        void OnHideTip ()
        {
            // While the tips are shown, the tween plays forward from its start to hide them; while
            // they are hidden, it plays back to show them.
            if (bTipShow) {
                m_tipTween.ResetToBeginning ();
                m_tipTween.tweenFactor = 0;
                m_tipTween.PlayForward ();
            } else {
                m_tipTween.PlayReverse ();
            }
        }

        void OnTipTweenEnd ()
        {
            bTipShow = !bTipShow;
        }

        #endregion

        #region UIWrapList overriders
        public override int Count ()
        {
            return mDataList.Count;
        }

        public override GameObject ItemPrefab ()
        {
            return UI_DB_OutpostTeamLeaderItem.Prefab;
        }

        public override int ItemWidth ()
        {
            return UI_DB_OutpostTeamLeaderItem.Width;
        }

        public override int ItemHeight ()
        {
            return UI_DB_OutpostTeamLeaderItem.Height;
        }

        public override void UpdateItem (UIWrapItem item, int realIndex)
        {
            // Indexes at or beyond the data count are ignored.
            if (mDataList == null || mDataList.Count <= realIndex) {
                return;
            }
            UI_DB_OutpostTeamLeaderItem _item = item as UI_DB_OutpostTeamLeaderItem;
            if (_item) {
                _item.BindData (mDataList [realIndex], realIndex, this);
            }
            // Only the first item passed here is kept; later updates do not replace it.
            if (guideItem == null) {
                guideItem = _item;
            }
        }

        void StartGuide () {
            if (guideItem != null) {
                GuideController.Instance.CheckGuide (GuideIDEnum.US_Outpost_ChooseTeamleader, guideItem);
            }
            
        }
        #endregion
    }
}
