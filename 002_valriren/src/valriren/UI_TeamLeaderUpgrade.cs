/*
 * Shows the level-up panel for one leader: current stats, the population gain at the next level,
 * the resources the next level needs, and an upgrade button. The button's enabled state and the
 * lacking-resource marks both come from a single CanLevelUp call on the level-up data.
 * ResTypeComparer orders resource items by type alone, which lets ShowRes sort the lacking list
 * and binary-search it once per required resource.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class ResTypeComparer : IComparer<UI.BuyResourceItem>
    {
        /// <summary>
        /// Compares type only, so two items of the same type with different counts count as equal.
        /// </summary>
        public int Compare(UI.BuyResourceItem a, UI.BuyResourceItem b)
        {
            return a.type.CompareTo(b.type);
        }
    }
    public class UI_TeamLeaderUpgrade : MonoBehaviour
    {
        private TeamLeaderID m_leader;
        private TeamLeaderLevelUpData m_leaderData;

        public UILabel m_titleLabel;
        public UIButton m_exitBtn;

        public UISprite m_portrait;
        public UISprite m_rankIcon;
        public UILabel m_rankLabel;

        public UIProgressBar m_expBar;
        public UILabel m_expLabel;

        public UILabel m_unitsSpaceLabel;

        public UISprite m_skillIcon;
        public UILabel m_skillName;
        public UILabel m_skillDescription;
        public UIGrid m_ResGrid;

        public UIButton m_upgradeBtn;

        private void Start()
        {
            UtilUI.ZoomByAspectRatio (transform);
        }


        /// <summary>
        /// leaderData must be non-null whenever isShow is true.
        /// </summary>
        public void Show(bool isShow, TeamLeaderID leader = TeamLeaderID.Undefine, TeamLeaderLevelUpData leaderData = null )
        {
            if (isShow) {
                gameObject.SetActive (isShow);

                m_leader = leader;
                m_leaderData = leaderData;

                m_titleLabel.text = string.Format (UtilLocalization.GetDisplayName("CommanderUpgradeTitle" ), UtilLocalization.GetDisplayName( m_leader.ToString ()));

                UIEventListener.Get (m_exitBtn.gameObject).onClick = OnExitBtn;

                UniLog.Log ("m_leader :" + m_leader.ToString ());
                m_portrait.spriteName = m_leader.ToString ();
                m_rankIcon.spriteName = "LeaderRank_" + m_leaderData.Level.ToString ();
                m_rankLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_leaderData.Level;

                m_expBar.value = (float)m_leaderData.CurLevelExp / (float)m_leaderData.CurLevelMaxExp;
                m_expLabel.text = m_leaderData.CurLevelExp.ToString () + "/" + m_leaderData.CurLevelMaxExp.ToString ();

                // Shows the current population, then the gain (next-level population minus
                // current), each with its colour prefix.
                m_unitsSpaceLabel.text = UI_FeatureCell.BASE_NBR_COLOR + m_leaderData.Population.ToString ()
                    + UI_FeatureCell.ADD_NBR_COLOR + " + " + (m_leaderData.PopulationNextLevel - m_leaderData.Population).ToString();

                m_skillIcon.spriteName = m_leaderData.TeamLeaderSkill.ToString ();
                m_skillName.text = m_leaderData.SkillName;
                m_skillDescription.text = m_leaderData.SkillDescription;

                List<UI.BuyResourceItem> lackResources = new List<UI.BuyResourceItem>();
                // The out argument replaces the empty list. The button stays pressable when the
                // academy level or resources fall short, so the request is still sent. Results not
                // listed here leave isEnabled as it was.
                switch (m_leaderData.CanLevelUp(out lackResources))
                {
                    case TeamLeaderLevelUpResult.InValidLeader:
                    case TeamLeaderLevelUpResult.LowExp:
                    case TeamLeaderLevelUpResult.MaxLevel:
                        m_upgradeBtn.isEnabled = false;
                        break;
                    case TeamLeaderLevelUpResult.LowMilitaryAcademyLevel:
                    case TeamLeaderLevelUpResult.NotEnoughResource:
                    case TeamLeaderLevelUpResult.Success:
                        m_upgradeBtn.isEnabled = true;
                        break;
                }
                ShowRes (lackResources);
                UIEventListener.Get (m_upgradeBtn.gameObject).onClick = OnUpgradeBtn;
            }
            else
                gameObject.SetActive (isShow);
        }

        /// <summary>
        /// Lists a required resource only when its amount is positive, always in the order crystal,
        /// iron, uranium, titanium.
        /// </summary>
        private void ShowRes(List<UI.BuyResourceItem> lackResources)
        {
            // required resources
            List<UI.BuyResourceItem> requireResources = new List<UI.BuyResourceItem>();
            if (m_leaderData.NeedCrystal > 0)
            {
                requireResources.Add(new UI.BuyResourceItem(ResourceType.Crystal, m_leaderData.NeedCrystal));
            }

            if (m_leaderData.NeedIron > 0)
            {
                requireResources.Add(new UI.BuyResourceItem(ResourceType.Iron, m_leaderData.NeedIron));
            }

            if (m_leaderData.NeedUranium > 0)
            {
                requireResources.Add(new UI.BuyResourceItem(ResourceType.Uranium, m_leaderData.NeedUranium));
            }

            if (m_leaderData.NeedTitanium > 0)
            {
                requireResources.Add(new UI.BuyResourceItem(ResourceType.Titanium, m_leaderData.NeedTitanium));
            }

            ResTypeComparer comparer = new ResTypeComparer();
            // BinarySearch below needs the list sorted with the same comparer. Example: required
            // Crystal 100 and Iron 50 with lacking [Iron 20]. Iron is found, so its cell gets
            // true; Crystal gets false.
            lackResources.Sort(comparer);

            // Existing cells are reused by index, missing ones are created, and extra ones are hidden.
            Transform gridTrans = m_ResGrid.gameObject.transform;
            int idx = 0;

            foreach (UI.BuyResourceItem buyResource in requireResources)
            {
                GameObject go;
                if (idx >= gridTrans.childCount)
                {
                    go = UtilUI.AddChild(gridTrans, "UI/Defense/UI_ResourceCell", false);
                }
                else
                {
                    go = gridTrans.GetChild(idx).gameObject;
                    go.SetActive(true);
                }
                ++idx;
                // The resource type is cast numerically to ShowResType.
                ShowResItem item = new ShowResItem((ShowResType)buyResource.type, buyResource.count);
                go.GetComponent<UI_ResourceCell>().Show(true, item, lackResources.BinarySearch(buyResource, comparer) >= 0);
            }
            for (; idx < gridTrans.childCount; ++idx)
            {
                gridTrans.GetChild(idx).gameObject.SetActive(false);
            }
            // Flags the grid to lay out its children again after cells were shown or hidden.
            m_ResGrid.repositionNow = true;
        }

        private void OnUpgradeBtn(GameObject go)
        {
            UniLog.Log ("OnUpgradeBtn ()");

            MilitaryAcademyCtrller.Instance.m_callBack.ManualLevelUpRequest (m_leader, false);

            // Unlike exit, this hides the panel without reopening the academy list.
            Show (false);
        }

        private void OnExitBtn(GameObject go)
        {
            UniLog.Log("OnExitBtn()");
            Show (false);
            MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.Show (true);
        }
    }
}
