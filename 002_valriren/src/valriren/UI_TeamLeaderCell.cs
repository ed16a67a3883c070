/*
 * Fills one team-leader cell in the academy list and sends its clicks to the academy controller's
 * panels and level-up requests. Show either draws a locked outline or, for an active leader, fills
 * in the portrait, experience, skill and rank and wires the three click handlers. The cell last
 * entered or upgraded is recorded on the academy UI. A later Show with isUpgrade true uses that
 * record to play a flip animation on that one cell's rank icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class UI_TeamLeaderCell : MonoBehaviour
    {
        public GameObject[] m_lockShowGO;
        public GameObject[] m_unlockShowGO;
        public UIGrid m_ResGrid;
        public UISprite m_portrait;
        public UILabel m_leaderName;
        public UILabel m_unitsSpaceLabel;
        public UILabel m_expLabel;
        public UIProgressBar m_expBar; 
        public UISprite m_rankIcon;
        public UILabel m_rankLabel;
        public UIButton m_upgradeBtn;
        public UIButton m_infoBtn;

        public UISprite m_skillIcon;
        public UILabel m_skillName;

        public UISprite m_allowUp;

        public TeamLeaderID m_leader;
        private bool m_isLock;

        private TeamLeaderLevelUpData m_leaderData;

        /// <summary>
        /// leader and leaderData replace the stored values only when they are given, so calling
        /// Show(true) again redraws the previous leader. For any leader other than Undefine,
        /// leaderData must have been supplied now or earlier, because it is read without a null
        /// check.
        /// </summary>
        public void Show(bool isShow, 
            TeamLeaderID leader = TeamLeaderID.Undefine,
            TeamLeaderLevelUpData leaderData = null,
            bool isUpgrade = false
        )
        {
            if (isShow) {
                gameObject.SetActive (isShow);

                if (leader != TeamLeaderID.Undefine)
                    m_leader = leader;
                // Undefine marks an empty slot, which is shown only as the locked outline.
                if (m_leader == TeamLeaderID.Undefine)
                {
                    ShowLeaderOutline (true);
                }
                else
                {
                    if (leaderData != null)
                        m_leaderData = leaderData;

                    m_isLock = m_leaderData.Actived == false;
                    ShowLeaderOutline (m_isLock);
                    if (!m_isLock) {
                        m_portrait.spriteName = m_leader.ToString ();
                        m_leaderName.text = UtilLocalization.GetDisplayName (m_leader.ToString ());

                        m_unitsSpaceLabel.text = m_leaderData.Population.ToString ();
                        m_expLabel.text = m_leaderData.CurLevelExp.ToString () + "/" + m_leaderData.CurLevelMaxExp.ToString ();
                        m_expBar.value = (float)m_leaderData.CurLevelExp / (float)m_leaderData.CurLevelMaxExp;

                        // The level-up marker appears once current experience has reached the
                        // level maximum.
                        m_allowUp.gameObject.SetActive (m_leaderData.CurLevelExp >= m_leaderData.CurLevelMaxExp);

                        // Only the last pressed cell animates. For that cell the coroutine swaps
                        // the rank sprite halfway through the flip instead of setting it here.
                        if (isUpgrade && 
                            MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.m_lastPressedTeamLeaderCell == this
                        ) {
                            StartCoroutine (RotateIcon ());
                        } else {
                            m_rankIcon.spriteName = "LeaderRank_" + m_leaderData.Level.ToString ();
                            m_rankLabel.text =  UtilLocalization.GetDisplayName("Level") + ' ' + m_leaderData.Level.ToString ();
                        }
                        m_skillIcon.spriteName = m_leaderData.TeamLeaderSkill.ToString ();
                        m_skillName.text = m_leaderData.SkillName;
                        // Handlers are assigned rather than added, so repeated calls on a reused
                        // cell do not stack them.
                        UIEventListener.Get (gameObject).onClick = OnEnterBtn;
                        UIEventListener.Get (m_upgradeBtn.gameObject).onClick = OnUpgradeBtn;
                        UIEventListener.Get (m_infoBtn.gameObject).onClick = OnInfoBtn;
                    }

                }
            }
            else
                gameObject.SetActive (isShow);
        }

        /// <summary>
        /// The two groups always take opposite states: isShow true shows the lock objects and hides
        /// the unlock objects. Null entries are skipped.
        /// </summary>
        private void ShowLeaderOutline(bool isShow)
        {
            for(int i = 0; i < m_lockShowGO.Length; ++i)
            {
                if(m_lockShowGO[i] != null)
                {
                    m_lockShowGO[i].SetActive(isShow);
                }
            }
            for (int i = 0; i < m_unlockShowGO.Length; ++i)
            {
                if (m_unlockShowGO[i] != null)
                {
                    m_unlockShowGO[i].SetActive(!isShow);
                }
            }
        }

        /// <summary>
        /// Turns the rank icon about its Y axis by 9 degrees per frame. On reaching 90 degrees the
        /// icon is edge-on, so the sprite is swapped to the current level there and the turn
        /// reverses. Once the angle is back within 1 degree of zero, the starting rotation is
        /// restored exactly.
        /// </summary>
        private IEnumerator RotateIcon()
        {
            Transform trans = m_rankIcon.transform;
            UniLog.Log ("RotateIcon ()");

            Vector3 start = trans.localEulerAngles;
            float step = 9f;
            while (true) {
                if (step > 0) {
                    if (trans.localEulerAngles.y < 90) {
                        trans.Rotate (0, step, 0);
                    } else {
                        m_rankIcon.spriteName = "LeaderRank_" + m_leaderData.Level.ToString ();
                        step = -step;
                    }
                } else {
                    // DeltaAngle maps the stored 0–360 angle into -180..180, so overshooting below
                    // zero still ends the loop.
                    if (Mathf.DeltaAngle (0f, trans.localEulerAngles.y) > 1)
                        trans.Rotate (0, step, 0);
                    else {
                        trans.localEulerAngles = start;
                        break;
                    }
                } 
                yield return 1;
            }
        }

        /// <summary>
        /// Does nothing for empty or locked cells. Recording this cell first lets the next
        /// isUpgrade refresh animate it.
        /// </summary>
        private void OnEnterBtn(GameObject go)
        {
            UniLog.Log ("OnEnterBtn ()");
            if (m_leader != TeamLeaderID.Undefine && !m_isLock) {
                MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.m_lastPressedTeamLeaderCell = this;
                MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.Show(false);
                MilitaryAcademyCtrller.Instance.m_ui_teamLeaderUpgrade.Show (true, m_leader, m_leaderData);
            }
        }

        private void OnUpgradeBtn(GameObject go)
        {
            UniLog.Log ("OnUpgradeBtn ()");
            MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.m_lastPressedTeamLeaderCell = this;
            // UpgradeByDiamond sends the same request with this flag set to true.
            MilitaryAcademyCtrller.Instance.m_callBack.ManualLevelUpRequest (m_leader, false);
        }

        /// <summary>
        /// Unlike OnUpgradeBtn, this does not record the cell as last pressed.
        /// </summary>
        public void Upgrade()
        {
            MilitaryAcademyCtrller.Instance.m_callBack.ManualLevelUpRequest (m_leader, false);
        }

        public void UpgradeByDiamond(int diamond)
        {
            MilitaryAcademyCtrller.Instance.m_callBack.ManualLevelUpRequest (m_leader, true);
        }
            
        /// <summary>
        /// This path does not record the cell as last pressed either.
        /// </summary>
        private void OnInfoBtn(GameObject go)
        {
            UniLog.Log ("OnInfoBtn ()");
            MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.Show(false);
            MilitaryAcademyCtrller.Instance.m_ui_teamLeaderDetail.Show (true, m_leader, m_leaderData);
        }
    }
}
