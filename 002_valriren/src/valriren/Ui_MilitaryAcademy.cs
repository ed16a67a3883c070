/*
 * Builds the academy's grid of team-leader cells from the controller's leader dictionary. It pads
 * the list with empty slots, sorts it by unlock level, and then reuses, creates or destroys cells
 * to match. The exit button is wired once in Awake; it hides this list and destroys the list and
 * detail panels held by the controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace valriren
{
    public class UI_MilitaryAcademy : MonoBehaviour
    {
        public UILabel m_titleLabel;
        public UIButton m_exitButton;
        public Transform m_tGrid;

        private Dictionary<TeamLeaderID, TeamLeaderLevelUpData> m_leaders;
        public UI_TeamLeaderCell m_lastPressedTeamLeaderCell;

        private void Awake()
        {
            UIEventListener.Get(m_exitButton.gameObject).onClick = OnExitButton;
        }

        private void Start()
        {
            UtilUI.ZoomByAspectRatio(transform);
        }

        public void Show(bool isShow, bool isUpgrade = false)
        {
            if (isShow) {
                gameObject.SetActive (isShow);

                m_leaders = MilitaryAcademyCtrller.Instance.m_data.m_leaders;
                int i = 0;

                // The list is padded with Undefine entries up to LeaderEnumCount so every slot
                // gets a cell. Padded cells draw as locked outlines.
                List<TeamLeaderID> leadersIDs = new List<TeamLeaderID> (m_leaders.Keys.ToArray ());
                UniLog.Log ("leadersIDs.Count: " + leadersIDs.Count);

                int leaderCount = MilitaryAcademyCtrller.Instance.m_data.LeaderEnumCount;
                while (leadersIDs.Count < leaderCount)
                    leadersIDs.Add (TeamLeaderID.Undefine);

                leadersIDs.Sort (CompareUnlock);


                int curCount = m_tGrid.childCount;
                List<Transform> removeTransforms = new List<Transform> ();
                for (; i < leadersIDs.Count; ++i) {
                    TeamLeaderID id = leadersIDs [i];
                    Transform tChild; 
                    if (i < curCount) {
                        tChild = m_tGrid.GetChild (i);
                    } else {
                        tChild = UtilUI.AddChild (m_tGrid, "UI/Defense/MilitaryAcademy/UI_TeamLeaderCell", false).transform;
                    }
                    // Data is null only for padded Undefine slots, which the cell never reads.
                    // isUpgrade is passed to every cell, but only the last pressed one animates.
                    tChild.gameObject.GetComponent<UI_TeamLeaderCell>().Show (true, id, m_leaders.ContainsKey (id) ? m_leaders [id] : null, isUpgrade);
                }

                // Cells beyond the needed count are collected, then hidden and destroyed.
                for (; i < curCount; ++i) {
                    removeTransforms.Add (m_tGrid.GetChild (i));
                }

                foreach (Transform removeTransform in removeTransforms) {
                    removeTransform.GetComponent <UI_TeamLeaderCell> ().Show (false);
                    Destroy (removeTransform.gameObject);
                }

                UIGrid grid = m_tGrid.GetComponent<UIGrid>();
                // The grid is enabled and repositioned immediately, so new and removed cells are
                // laid out now.
                grid.enabled = true;
                grid.Reposition ();
            }
            else
                gameObject.SetActive (isShow);
        }

        #region Sort
        /// <summary>
        /// Orders by unlock level, then by enum value on ties, so the order is the same on every
        /// call.
        /// </summary>
        private static int CompareUnlock(TeamLeaderID a, TeamLeaderID b)
        {
            int result = (UnlockManager.GetUnlockLv(a)).CompareTo(UnlockManager.GetUnlockLv(b));
            if (result == 0)
                result = a.CompareTo(b);
            return result;
        }
        #endregion
        private void OnExitButton(GameObject go)
        {
            UniLog.Log ("OnExitButton");
            Show (false);
            // Destroys the academy list and detail panels through the controller's references
            // instead of just hiding them.
            Destroy (MilitaryAcademyCtrller.Instance.m_ui_militaryAcademy.gameObject);
            Destroy (MilitaryAcademyCtrller.Instance.m_ui_teamLeaderDetail.gameObject);
        }
    }
}
