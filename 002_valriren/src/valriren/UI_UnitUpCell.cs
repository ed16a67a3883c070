/*
 * Drives one entry in the tech-center list for upgrading a unit, trap or skill. Show keeps the
 * given tab and level-up info and derives a UnitUpgradeState from the info's CanLevelUp result and
 * the tech center's busy flag. It then sets which labels, icons and mask are visible for that
 * state. While the state is UPGRADING, a coroutine refreshes the timer, progress bar and
 * instant-finish price every 0.1 seconds and recomputes the state, ending once the state leaves
 * UPGRADING. Buttons act through the TechCenterCtrller singleton, switching panels or sending
 * cancel and instant-finish requests chosen by tab type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class UI_UnitUpCell : MonoBehaviour
    {
        public UILabel m_lvLabel;
        public UILabel m_warningLabel;
        public UILabel m_costLabel;
        public UIButton m_upgradeBtn;
        public UIButton m_infoBtn;
        public UISprite m_unitIcon;
        public UISprite m_upgradingMask;
        public UIProgressBar m_timerBar;
        public UILabel m_timerLabel;
        public UISprite m_lockIcon;
        public UIButton m_finishButton;
        public UILabel m_diamondCountLabel;

        /// <summary>
        /// Level-up info of the shown entry, kept across Show calls that pass null.
        /// </summary>
        private ILevelUpInfo m_unitInfo;
        /// <summary>
        /// Set only by UpdateUpgradeState; read by Show, the timer coroutine and the button
        /// handlers.
        /// </summary>
        private UnitUpgradeState m_state;
        public UI_TechCenterTab m_tab;

        /// <summary>
        /// Refilled through the out parameter of CanLevelUp on every state update.
        /// </summary>
        List<UI.BuyResourceItem> m_lackResource;

		/// <summary>
		/// Every sprite under this object, gathered once in Awake; both colour methods walk this
		/// same array in the same order.
		/// </summary>
		private UISprite[] m_sprites;

		void Awake()
		{
			m_sprites = gameObject.GetComponentsInChildren<UISprite>();
		}

		//------------------------------------------

		List<Color> originalColors = new List<Color>();

		/// <summary>
		/// 保存相关Sprite中原来的Color的数组中.这个操作要发生在SetChildrenToGrey之前
		/// </summary>
		public void SaveOriginalColors()
		{
			// Each call appends, so after repeated calls the first entries are still the ones
			// restored by position.
			foreach(UISprite sprite in m_sprites)
			{
				originalColors.Add(sprite.color);
			}
		}

		//----------------------------

		/// <summary>
		/// 将Sprite设置为灰色
		/// </summary>
		public void SetChildrenToGrey()
		{
			foreach(UISprite sprite in m_sprites)
			{
				// Replaces each sprite colour outright with black rather than tinting it.
				sprite.color = Color.black;
			}
		}

		//----------------------------
		/// <summary>
		/// 恢复正常颜色
		/// </summary>
		public void RecoveryOriginalColors()
		{
			// Restores by position, so SaveOriginalColors must already have stored at least one
			// colour per sprite in m_sprites.
			int i = 0;
			foreach(UISprite sprite in m_sprites)
			{
				sprite.color = originalColors[i++];
			}
		}

		//------------------------------------------

		public void Show(bool isShow, UI_TechCenterTab tab = null, ILevelUpInfo unitInfo = null)
        {
            // The tab and unitInfo arguments can be left null only after an earlier call supplied
            // them. Every branch reads m_unitInfo, and the icon step at the end reads m_tab.Type.
            if (isShow)
            {
                gameObject.SetActive(true);

                if (tab != null)
                {
                    m_tab = tab;
                }

                if (unitInfo != null)
                {
                    m_unitInfo = unitInfo;
                }

                // The state is recomputed on every show so the layout matches the current data.
                UpdateUpgradeState();

                switch (m_state)
                {
                    case UnitUpgradeState.TECH_CENTER_LV_LIMIT:
                        // The entry is darkened, but the info button sprite is set back to white
                        // so it keeps full colour. The warning names the required building level.
                        SetChildrenToGrey();
                        m_infoBtn.gameObject.GetComponent<UISprite>().color = Color.white;
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(false);
                        m_costLabel.color = Color.white;
                        m_costLabel.text = m_unitInfo.NeedCrystal.ToString();
                        m_warningLabel.gameObject.SetActive(true);
                        m_warningLabel.text = string.Format(UtilLocalization.GetDisplayName("UnlockTips1"), m_unitInfo.LevelUpNeedBuildLevel);
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                    // Another upgrade blocks this one: the entry is darkened, the cost is still
                    // shown in white, and no warning appears.
                    case UnitUpgradeState.OTHER_UPGRADING:
                        SetChildrenToGrey();
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(true);
                        m_costLabel.color = Color.white;
                        m_costLabel.text = m_unitInfo.NeedCrystal.ToString();
                        m_warningLabel.gameObject.SetActive(false);
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                    case UnitUpgradeState.LOCK:
                        // Locked entries show only the lock icon; the info button, level, cost and
                        // warning are all hidden.
                        SetChildrenToGrey();
                        m_lockIcon.gameObject.SetActive(true);
                        m_infoBtn.gameObject.SetActive(false);
                        m_lvLabel.gameObject.SetActive(false);
                        m_costLabel.gameObject.SetActive(false);
                        m_warningLabel.gameObject.SetActive(false);
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                    case UnitUpgradeState.UNIT_MAX_LV:
                        // At max level the cost is hidden and the warning shows the max-level
                        // text.
                        SetChildrenToGrey();
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(false);
                        m_warningLabel.gameObject.SetActive(true);
                        m_warningLabel.text = UtilLocalization.GetDisplayName("UnitMaxLv");
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                    case UnitUpgradeState.UPGRADING:
                        // Colours are restored and the mask is shown; the coroutine then takes
                        // over the timer, bar and price labels.
                        RecoveryOriginalColors();
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(false);
                        m_warningLabel.gameObject.SetActive(false);
                        m_upgradingMask.gameObject.SetActive(true);
                        StartCoroutine(UpdateTimer());
                        break;
                    case UnitUpgradeState.ALLOW_UPGRADE:
                        RecoveryOriginalColors();
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(true);
                        m_costLabel.color = Color.white;
                        m_costLabel.text = m_unitInfo.NeedCrystal.ToString();
                        m_warningLabel.gameObject.SetActive(false);
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                    case UnitUpgradeState.NOT_ENOUGH_RESOURCE:
                        // Same layout as ALLOW_UPGRADE except the cost is drawn in red.
                        RecoveryOriginalColors();
                        m_lockIcon.gameObject.SetActive(false);
                        m_infoBtn.gameObject.SetActive(true);
                        m_lvLabel.gameObject.SetActive(true);
                        m_lvLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_unitInfo.CurLevel;
                        m_costLabel.gameObject.SetActive(true);
                        m_costLabel.color = Color.red;
                        m_costLabel.text = m_unitInfo.NeedCrystal.ToString();
                        m_warningLabel.gameObject.SetActive(false);
                        m_upgradingMask.gameObject.SetActive(false);
                        break;
                }

                // Runs for every state, so m_tab must already be set.
                UI_SetUnitSprite.SetUnitIcon(m_unitIcon, m_tab.Type, m_unitInfo.UnitID, false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        IEnumerator UpdateTimer()
        {
            // The loop ends at the first check after the state leaves UPGRADING, for example when
            // the upgrade finishes or is cancelled. The labels then keep their last values until
            // Show runs again.
            while (m_state == UnitUpgradeState.UPGRADING)
            {
                m_timerLabel.text = UtilConvert.ToTimeString(m_unitInfo.LevelUpLeftTime);
                // The bar fills as the remaining time shrinks relative to the whole upgrade time.
                m_timerBar.value = 1f - m_unitInfo.LevelUpLeftTime / m_unitInfo.LevelUpWholeTime;
                m_diamondCountLabel.text = m_unitInfo.CostDiamond.ToString();

                yield return new WaitForSeconds(0.1f);

                UpdateUpgradeState();
            }
        }

        private void UpdateUpgradeState()
        {
            // Maps the CanLevelUp result to a display state; any result not listed leaves m_state
            // unchanged.
            switch (m_unitInfo.CanLevelUp(out m_lackResource))
            {
                case TechLevelUpResult.LowTechCenterLevel:
                    m_state = UnitUpgradeState.TECH_CENTER_LV_LIMIT;
                    break;
                case TechLevelUpResult.MaxLevel:
                    m_state = UnitUpgradeState.UNIT_MAX_LV;
                    break;
                case TechLevelUpResult.TooManyToLevelUp:
                    m_state = UnitUpgradeState.OTHER_UPGRADING;
                    break;
                case TechLevelUpResult.InValidUnitOrTech:
                    m_state = UnitUpgradeState.LOCK;
                    break;
                // A passing check still gives way to an upgrade already running. This entry's own
                // upgrade shows as UPGRADING, and one running elsewhere in the tech center shows
                // as OTHER_UPGRADING.
                case TechLevelUpResult.Success:
                    if (m_unitInfo.LevelUping)
                    {
                        m_state = UnitUpgradeState.UPGRADING;
                    }
                    else if (TechCenterCtrller.Instance.m_data.LevelUping)
                    {
                        m_state = UnitUpgradeState.OTHER_UPGRADING;
                    }
                    else
                    {
                        m_state = UnitUpgradeState.ALLOW_UPGRADE;
                    }
                    break;
                // Same precedence as Success, so a running upgrade is shown even when resources
                // would fall short.
                case TechLevelUpResult.NotEnoughResource:
                    if (m_unitInfo.LevelUping)
                    {
                        m_state = UnitUpgradeState.UPGRADING;
                    }
                    else if (TechCenterCtrller.Instance.m_data.LevelUping)
                    {
                        m_state = UnitUpgradeState.OTHER_UPGRADING;
                    }
                    else
                    {
                        m_state = UnitUpgradeState.NOT_ENOUGH_RESOURCE;
                    }
                    break;
            }
        }

        public void OnUpgradeBtn()
        {
            UniLog.Log("OnUpgradeBtn()");

            // Only the two states that can start an upgrade open the level-up panel, hiding the
            // tech-center list first; clicks in other states do nothing.
            switch (m_state)
            {
                case UnitUpgradeState.ALLOW_UPGRADE:
                case UnitUpgradeState.NOT_ENOUGH_RESOURCE:
                    TechCenterCtrller.Instance.m_ui_techCenter.Show(false);
                    TechCenterCtrller.Instance.m_ui_unitLvUp.Show(true, m_tab, m_unitInfo);
                    break;
            }
        }

        public void OnXBtn()
        {
            UniLog.Log("OnXBtn()");

            TechCenterCtrller center = TechCenterCtrller.Instance;

            // Cancelling applies only to an entry in progress. The request is picked by tab type,
            // and the list is reshown on the matching tab: index 0 for units, 1 for mines and 2
            // for skills.
            if (m_state == UnitUpgradeState.UPGRADING)
            {
                switch (m_tab.Type)
                {
                    case UI_UnitType.Unit:
                        center.m_callback.UnitCancelLevelUpRequest((UnitIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[0], center.m_unitLevelUpInfos);
                        break;
                    case UI_UnitType.Mine:
                        center.m_callback.TrapCancelLevelUpRequest((UnitIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[1], center.m_trapLevelUpInfos);
                        break;
                    case UI_UnitType.Skill:
                        center.m_callback.SkillCancelLevelUpRequest((SkillIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[2], center.m_skillLevelUpInfos);
                        break;
                }
            }
        }

        public void OnFinishUpgradeBtn()
        {
            UniLog.Log("OnFinishUpgradeBtn()");

			// DirectUpgrade is the confirm callback of this tip, and no cancel callback is passed.
			UI.Framework.UIAlert.ShowTip(UtilLocalization.GetDisplayName("Instant"), 
                    string.Format(UtilLocalization.GetDisplayDesc("Instant"), m_unitInfo.Name),
			        DirectUpgrade,null,
			        UI.Framework.AlertStyle.Normal);
        }

        public void DirectUpgrade()
        {
            TechCenterCtrller center = TechCenterCtrller.Instance;
            // The state is checked again because the timer coroutine may have moved it out of
            // UPGRADING while the tip was open.
            if (m_state == UnitUpgradeState.UPGRADING)
            {
                switch (m_tab.Type)
                {
                    case UI_UnitType.Unit:
                        center.m_callback.UnitLevelUpImmediatelyRequest((UnitIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[0], center.m_unitLevelUpInfos);
                        break;
                    case UI_UnitType.Mine:
                        center.m_callback.TrapLevelUpImmediatelyRequest((UnitIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[1], center.m_trapLevelUpInfos);
                        break;
                    case UI_UnitType.Skill:
                        center.m_callback.SkillLevelUpImmediatelyRequest((SkillIDEnum)(m_unitInfo.UnitID));
						center.m_ui_techCenter.Show(true, center.m_ui_techCenter.m_tabs[2], center.m_skillLevelUpInfos);
                        break;
                }
            }
        }

        public void OnInfoBtn()
        {
            UniLog.Log("OnInfoBtn() + " + m_tab.Type);

			TechCenterCtrller center = TechCenterCtrller.Instance;
			// The detail panel gets the tech center's Show as its way back, before the list is
			// hidden and the detail opens.
			center.m_ui_unitDetail.m_backShow = center.m_ui_techCenter.Show;
			center.m_ui_techCenter.Show(false);
			center.m_ui_unitDetail.Show(true, m_tab.Type, m_unitInfo);
        }

    }
}
