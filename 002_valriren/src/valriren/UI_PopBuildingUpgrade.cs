/*
 * Popup for a selected building, with one panel for upgrading and one for building on a
 * foundation. Awake passes the colors and this manager into the panel buttons and wraps each
 * tweener in a BuildTween. Start hides both panels. Update colors the sold-button label green or
 * red from canSold, but only while a building is set and the upgrade panel is active. BuildTween
 * tracks whether a tween is playing and ignores repeat PlayForward calls until the finished
 * callback fires.
 */
using UnityEngine;
using valriren;

namespace valriren
{
    public class UI_PopBuildingUpgrade : MonoBehaviour
    {
        public GameObject uiUpgrade; // Upgrade UI prefab
        public GameObject uiFoundationBuild; // Foundation construct UI prefab

        public UITweener m_upgradeTweener;
        public UITweener m_buildTweener;
        public Color m_YesColor = Color.black;
        public Color m_NoColor = Color.black;

        // bottom touch buttons
        public UILabel soldBtnLabel; // Sold button label

        protected Building currentBuilding; // Building that i'm displaying in UI
        BuildTween mBuildTween;
        BuildTween mUpgradeTween;

        private void Awake()
        {
            // These run in Awake, before Start's Hide deactivates the panels, because the child
            // component lookups skip inactive objects by default.
            InitBuildButtons();
            InitUpgradeButton();
            if (m_buildTweener)
            {
                mBuildTween = new BuildTween(m_buildTweener);
            }
            if (m_upgradeTweener)
            {
                mUpgradeTween = new BuildTween(m_upgradeTweener);
            }
        }

        private void Start()
        {
            // Hide calls Stop on both wrappers, so both tweener fields must be assigned.
            Hide();
        }

        private void Update()
        {
            UpdateUI();
        }

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        protected void OnBuildingSelected(Building b)
        {

        }

        public void Show(Building b) {
            ShowUpgradeUI(b);
        }

        protected void ShowUpgradeUI(Building b)
        {
            if (b == null)
            {
                return;
            }
        }

        protected void ShowBuildFoundationUI(Building b)
        {
            if (b == null)
            {
                return;
            }
        }

        public void Hide()
        {
            uiUpgrade.SetActive(false);
            uiFoundationBuild.SetActive(false);
            mBuildTween.Stop();
            mUpgradeTween.Stop();
            // With no building set, UpdateUI returns early.
            currentBuilding = null;
        }

        protected void UpdateUI()
        {
            // Returns early with no building, no upgrade panel, or an inactive upgrade panel.
            if (currentBuilding == null || 
                uiUpgrade == null ||
                uiUpgrade.gameObject.activeInHierarchy == false)
            {
                return;
            }
            if (soldBtnLabel)
            {
                if (currentBuilding.canSold)
                {
                    soldBtnLabel.color = Color.green;
                }
                else
                {
                    soldBtnLabel.color = Color.red;
                }
            }
        }

        public void OnBtnSold() {
        }
        private void InitUpgradeButton()
        {
            //initialize the upgrade button
            UI_ButtonUpgrade upgradeButton = uiUpgrade.GetComponentInChildren<UI_ButtonUpgrade>();
            upgradeButton.SetManager(this);
            upgradeButton.SetColors(m_YesColor, m_NoColor);
        }
        public Building CurrentBuilding
        {
            get { return currentBuilding; }
        }

        private void InitBuildButtons()
        {
            //initialize the build buttons
            UI_ButtonBuild[] btnBuilds = uiFoundationBuild.GetComponentsInChildren<UI_ButtonBuild>();
            for (int i = 0, imax = btnBuilds.Length; i < imax; ++i)
            {
                UI_ButtonBuild btnBuild = btnBuilds[i];
                btnBuild.SetColors(m_YesColor, m_NoColor);
            }
        }
    }

    public class UIUpgradeCondition
    {
        public float required;
        public bool result;
        public bool validate;
    }

    /// <summary>
    /// mIsTweening is set by PlayForward and cleared only by the tweener's finished callback.
    /// </summary>
    class BuildTween
    {
        UITweener mTweener;
        bool mIsTweening;

        public BuildTween(UITweener t)
        {
            mTweener = t;
            mIsTweening = false;
            mTweener.SetOnFinished(this.TweenEnd);
        }

        /// <summary>
        /// Clears every finished callback on the tweener, not just TweenEnd.
        /// </summary>
        public void OnDestroy()
        {
            mTweener.onFinished.Clear();
            mTweener = null;
        }

        public void PlayForward()
        {
            // A call made while a tween is playing is dropped rather than restarting it.
            if (mIsTweening)
            {
                return;
            }

            mIsTweening = true;
            if (mTweener)
            {
                mTweener.ResetToBeginning();
                mTweener.PlayForward();
            }
        }

        public void Stop()
        {
            // There is nothing to reset when no tween has been started.
            if (mIsTweening == false)
            {
                return;
            }

            mTweener.ResetToBeginning();
        }

        void TweenEnd()
        {
            mIsTweening = false;
        }
    }
}
