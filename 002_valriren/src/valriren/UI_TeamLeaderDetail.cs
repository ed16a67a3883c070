/*
 * Read-only panel showing one leader's title, rank, experience, population and skill. It is opened
 * from a cell in place of the academy list and returns to that list on exit.
 */
using UnityEngine;

namespace valriren
{
    public class UI_TeamLeaderDetail : MonoBehaviour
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

        /// <summary>
        /// Scales the panel to the screen aspect ratio once, on its first frame.
        /// </summary>
        private void Start()
        {
            UtilUI.ZoomByAspectRatio (transform);
        }

        /// <summary>
        /// Unlike the cell, this always overwrites leader and data, so leaderData must be non-null
        /// whenever isShow is true. The title inserts the enum name without localizing it.
        /// </summary>
        public void Show(bool isShow, TeamLeaderID leader = TeamLeaderID.Undefine, TeamLeaderLevelUpData leaderData = null )
        {
            if (isShow) {
                gameObject.SetActive (isShow);

                m_leader = leader;
                m_leaderData = leaderData;

                m_titleLabel.text = string.Format(UtilLocalization.GetDisplayName("CommanderTitle"),  m_leader.ToString ());

                UIEventListener.Get (m_exitBtn.gameObject).onClick = OnExitBtn;

                UniLog.Log ("m_leader :" + m_leader.ToString ());
                m_portrait.spriteName = m_leader.ToString ();
                m_rankIcon.spriteName = "LeaderRank_" + m_leaderData.Level.ToString ();
                m_rankLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + m_leaderData.Level;

                m_expBar.value = (float)m_leaderData.CurLevelExp / (float)m_leaderData.CurLevelMaxExp;
                m_expLabel.text = m_leaderData.CurLevelExp.ToString () + "/" + m_leaderData.CurLevelMaxExp.ToString ();

                m_unitsSpaceLabel.text = m_leaderData.Population.ToString ();

                m_skillIcon.spriteName = m_leaderData.TeamLeaderSkill.ToString ();
                m_skillName.text = m_leaderData.SkillName;
                m_skillDescription.text = m_leaderData.SkillDescription;
            }
            else
                gameObject.SetActive (isShow);
        }
        
        /// <summary>
        /// Hiding this panel and then reopening the academy list restores the screen the panel was
        /// opened from.
        /// </summary>
        private void OnExitBtn(GameObject go)
        {
            UniLog.Log("OnExitBtn()");
            Show (false);
            MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.Show (true);
        }
    }
}
