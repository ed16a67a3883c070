/*
 * Drives the defense screen's HUD. It wires NGUI button clicks to panels, menu switches and
 * managers, keeps a badge showing the building count, and forwards build and focus requests to
 * other panels. Awake registers the click handlers, creates the mail and leaderboard managers,
 * adds the NGUI camera to EasyTouch, loads the user-info panel and starts with the player buttons
 * greyed out. Start then subscribes to DefenseManager's building-count event, and OnDestroy undoes
 * both steps. A static Instance gives other code the live screen, and ButtonItem groups a button
 * with its sprite and scale effect so they switch together.
 */
using valriren.Guide;
using valriren.UI;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class UI_Defense : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Instance is null before this component wakes
        /// and after it is destroyed.
        /// </summary>
        private static UI_Defense mInstance;

        //button items
        private List<ButtonItem> mButtonItems;

        /// <summary>
        /// Found once in Awake by searching the scene. It may be null, which ToBuild checks for.
        /// </summary>
        private UI_TouchOnDefense mTouchOnDefense;

        [Header("--------------- Button handlers -----------------")]
        public UIButton m_mailButton;

        public UIButton m_battleButton;

        public UIButton m_buildButton;

        public UIButton m_settingsButton;

        public UIButton m_archieveButton;

        public UIButton m_landButton;

        public UILabel m_landLabel;

        public UIButton m_leaderboardButton;

        public UIButton m_activationCode;

        [Header("--------------- handlers -----------------")]

        public UI_DB_BuildingList m_buildingListPanel;

        public UI_DB_BuildConfirm m_buildConfirm;

        public UI_DB_Progress m_progress;

        public UI_DB_OutpostEditor m_outpostEditor;

        [Header("--------------- building number -----------------")]

        public GameObject m_buildTipGO;

        public UILabel m_buildLabel;

        private valriren.UI.UI_UserInfo mUserInfo;

        [Header("----------------- Focus Building --------------------")]
        public UI_DB_FocusOn m_focusOnNormalBuilding;

        public UITweener[] m_tweeners;

        public static UI_Defense Instance
        {
            get
            {
                return mInstance;
            }
        }

        void Awake()
        {
            mInstance = this;

            EventDelegate.Add(m_mailButton.onClick, OnMail);
            EventDelegate.Add(m_battleButton.onClick, OnBattle);
            EventDelegate.Add(m_buildButton.onClick, OnBuild);
            EventDelegate.Add(m_settingsButton.onClick, OnSettings);
            EventDelegate.Add(m_archieveButton.onClick, OnArchieve);
            EventDelegate.Add(m_landButton.onClick, OnChangeLand);
            EventDelegate.Add(m_leaderboardButton.onClick, OnLeaderBoardClick);
            EventDelegate.Add(m_activationCode.onClick, OnActivationCode);

            MailManager.CreateInstance();
            LeaderboardManager.CreateInstance();

            // Reopens the leaderboard at once when the manager's IsVisitHomelandBack flag is set.
            // This must follow CreateInstance so that Instance exists.
            if (LeaderboardManager.IsVisitHomelandBack)
            {
                LeaderboardManager.Instance.ShowLeaderboard();
            }

            RegEasyTouch();

            mTouchOnDefense = FindObjectOfType<UI_TouchOnDefense>();

            AutoLoad();

            // The activation-code button is not wrapped here, so SetPlayerUIEnable never greys it
            // out.
            mButtonItems = new List<ButtonItem>();
            mButtonItems.Add(new ButtonItem(m_mailButton));
            mButtonItems.Add(new ButtonItem(m_battleButton));
            mButtonItems.Add(new ButtonItem(m_buildButton));
            mButtonItems.Add(new ButtonItem(m_settingsButton));
            mButtonItems.Add(new ButtonItem(m_archieveButton));
            mButtonItems.Add(new ButtonItem(m_landButton));
            mButtonItems.Add(new ButtonItem(m_leaderboardButton));

            // Must run after the list is built. It starts every wrapped button disabled and tinted
            // black until something calls SetPlayerUIEnable(true).
            SetPlayerUIEnable(false);

            // Passing 0 hides the building-count badge until DefenseManager reports a positive
            // count.
            HandleOnBuildingCountChanged(0);
        }

        void Start()
        {
            // The camera under this UI object joins EasyTouch's NGUI camera list, alongside the
            // UICamera.mainCamera that RegEasyTouch added in Awake.
            Camera camera = GetComponentInChildren<Camera>();
            EasyTouch easyTouch = FindObjectOfType<EasyTouch>();
            UtilUI.AddUICamera(easyTouch, camera);

            // The subscription is skipped when no DefenseManager exists, and the badge then stays
            // hidden as Awake left it.
            if (DefenseManager.Instance)
            {
                DefenseManager.Instance.OnBuildingCountChanged += HandleOnBuildingCountChanged;
            }
        }

        private void OnDestroy()
        {
            mInstance = null;
            mButtonItems = null;

            if (DefenseManager.Instance)
            {
                DefenseManager.Instance.OnBuildingCountChanged -= HandleOnBuildingCountChanged;
            }

            EventDelegate.Remove(m_mailButton.onClick, OnMail);
            EventDelegate.Remove(m_battleButton.onClick, OnBattle);
            EventDelegate.Remove(m_buildButton.onClick, OnBuild);
            EventDelegate.Remove(m_settingsButton.onClick, OnSettings);
            EventDelegate.Remove(m_archieveButton.onClick, OnArchieve);
            EventDelegate.Remove(m_landButton.onClick, OnChangeLand);    //注册更换地皮的按钮事件移除
            EventDelegate.Remove(m_leaderboardButton.onClick, OnLeaderBoardClick);    //注册排行榜按钮事件移除
            MailManager.DestroyInstance();
            LeaderboardManager.DestroyInstance();
        }

        private void RegEasyTouch()
        {
            EasyTouch et = FindObjectOfType<EasyTouch>();
            et.nGUICameras.Add(UICamera.mainCamera);
        }

        void OnMail()
        {
            UI_Mail.Show(transform.GetComponentInParent<UIRoot>().transform, 0f);
        }

        void OnBuild()
        {
            m_buildingListPanel.Show(true);
        }

        void OnBattle()
        {
            // The guide flag is raised and the touch layer saves its state before
            // GameMgr.EnterEarthMemu switches away.
            GuideController.Instance.isClickBattleToEarth = true;

            UI_TouchOnDefense.Instance.Save();
            GameMgr.EnterEarthMemu(true);
        }

        void OnSettings()
        {
            UI_Settings.Show(transform.GetComponentInParent<UIRoot>().transform, false);
        }

        void OnArchieve()
        {
            UI_Achievement.show(transform, true, 0f);
        }

        //注册更换地皮的按钮事件
        void OnChangeLand()
        {
        }

        //注册排行榜按钮事件
        void OnLeaderBoardClick()
        {
            LeaderboardManager.Instance.ShowLeaderboard();
        }

        void OnActivationCode()
        {
            UIManager.LoadUI("ActivationCode");
        }


        /// <summary>
        /// Applies the same enabled state to each wrapped button; ButtonItem.Enabled handles the
        /// tint.
        /// </summary>
        public void SetPlayerUIEnable(bool b)
        {
            for (int i = 0, iMax = mButtonItems.Count; i < iMax; ++i)
            {
                mButtonItems[i].Enabled = b;
            }
        }

        /// <summary>
        /// Closes the building list, then hands the chosen unit data to the touch layer found in
        /// Awake. If none was found, the panel only closes.
        /// </summary>
        public void ToBuild(DefenseUnitData data)
        {
            m_buildingListPanel.Show(false);
            if (mTouchOnDefense)
            {
                mTouchOnDefense.ToBuild(data);
            }
        }

        public void GotoMainmenu()
        {
            GameMgr.SwitchSys(new LoginSysPara());
        }

        /// <summary>
        /// Reads the static UI_TouchOnDefense.Instance, not the field cached in Awake, and reports
        /// whether that component is enabled.
        /// </summary>
        public bool ShouldShowResourceCollect
        {
            get
            {
                return UI_TouchOnDefense.Instance.enabled;
            }
        }

        /// <summary>
        /// Example: n = 3 sets the label to "3" and shows the badge. An n of 0 or below only hides
        /// the badge and leaves the old label text.
        /// </summary>
        void HandleOnBuildingCountChanged(int n)
        {
            if (n > 0)
            {
                m_buildLabel.text = n.ToString();
                m_buildTipGO.SetActive(true);
            }
            else
            {
                m_buildTipGO.SetActive(false);
            }
        }

        public UI_UserInfo UserInfo
        {
            get
            {
                return mUserInfo;
            }
        }

        /// <summary>
        /// Loads the user-info panel under this object's UIRoot. UserInfo, Hide and Show depend on
        /// this having run.
        /// </summary>
        private void AutoLoad()
        {
            UIRoot strongRoot = GetComponent<UIRoot>();
            mUserInfo = UI_UserInfo.Load(strongRoot);
        }

        public void UpdateFocusUI(bool b)
        {
            m_focusOnNormalBuilding.UpdateUI(b);
        }

        public void HideFocus()
        {
            m_focusOnNormalBuilding.Hide();
        }

        public void FocusOnUnit(BaseUnit unit)
        {
            m_focusOnNormalBuilding.Show(unit);
        }

        public void Hide()
        {
            // Each tweener is rewound and replayed forward from factor 0, so the forward end is
            // the hidden pose. Hiding therefore animates fully even if a show was only part done.
            for (int i = 0, imax = m_tweeners.Length; i < imax; i++)
            {
                m_tweeners[i].ResetToBeginning();
                m_tweeners[i].tweenFactor = 0;
                m_tweeners[i].PlayForward();
            }
            mUserInfo.Hide();
        }

        public void Show()
        {
            for (int i = 0, imax = m_tweeners.Length; i < imax; i++)
            {
                // Playing in reverse from wherever each tween stands returns the HUD to its shown
                // pose.
                m_tweeners[i].PlayReverse();
            }
            mUserInfo.Show();
        }
    }

    /// <summary>
    /// Groups a button with the sprite and scale effect on the same object so they can be enabled
    /// or hidden together.
    /// </summary>
    public class ButtonItem
    {
        UIButton button;
        UISprite sprite;
        UIButtonScale scale;

        public ButtonItem( UIButton btn, UISprite sp, UIButtonScale sc )
        {
            button = btn;
            sprite = sp;
            scale = sc;
        }

        public ButtonItem( UIButton btn )
        {
            // A null button leaves all three fields null, so both setters then do nothing.
            if ( btn == null )
                return;

            button = btn;
            sprite = btn.GetComponent<UISprite>();
            scale = btn.GetComponent<UIButtonScale>();
        }

        public bool Enabled
        {
            set
            {
                // Enabled tints the sprite white and disabled tints it black. Each part is only
                // touched if it is present.
                Color c = value ? Color.white : Color.black;
                if ( button )
                {
                    button.enabled = value;
                }
                if ( scale )
                {
                    scale.enabled = value;
                }
                if ( sprite )
                {
                    sprite.color = c;
                }
            }
        }

        public bool Visible
        {
            set
            {
                if ( button )
                {
                    // Toggles the whole button GameObject, unlike Enabled, which keeps the button
                    // on screen.
                    button.gameObject.SetActive( value );
                }
            }
        }
    }
}
