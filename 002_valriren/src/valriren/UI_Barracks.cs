/*
 * Builds the barracks leader list. Show(true) takes the leader keys from BarracksCtrller's data,
 * pads them with Undefine up to LeaderEnumCount and sorts them by unlock level. It then fills one
 * UI_TeamCell per entry, reusing grid children and creating more as needed. Surplus children are
 * hidden and destroyed, the grid is laid out again, and guide steps are checked. The exit button
 * sends a quit request and tears down the barracks panels and the controller.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren.UI;
using valriren;

namespace valriren {
/*
 * 兵营ui
 */
public class UI_Barracks : MonoBehaviour {
    public Transform m_grid;
	public UIButton m_exitButton;

    private UI_TeamCell mGuideItem;

	// Use this for initialization
	void Start () {
		if(m_exitButton)EventDelegate.Add(m_exitButton.onClick, OnExitBtn);
	}

    void OnDestroy() {
		if(m_exitButton)EventDelegate.Remove(m_exitButton.onClick, OnExitBtn);
    }



    public void Show(bool isShow)
    {
        if (isShow)
        {
            this.gameObject.SetActive(isShow);

            Dictionary<TeamLeaderID, LeaderMilitaryData> leadersForce = BarracksCtrller.Instance.m_data.m_leadersForce;
            UnityEngine.Transform goGrid = m_grid;
            int gridChildCount = goGrid.childCount;
            int leaderForceCount = 0;
            UniLog.Log("leadersForce.Keys.Count " + leadersForce.Keys.Count);
            List<TeamLeaderID> leaderForce = new List<TeamLeaderID>(leadersForce.Keys);
            int Max = BarracksCtrller.Instance.m_data.LeaderEnumCount;
            // Padding lets locked or absent leaders still get a cell: 2 known leaders with
            // LeaderEnumCount 5 give 5 cells, 3 of them Undefine.
            while (leaderForce.Count < Max) {
                leaderForce.Add(TeamLeaderID.Undefine);
            }
            // Sorting is ascending by UnlockManager level; List.Sort is not stable, so equal
            // levels may come in any order.
            leaderForce.Sort(CompareUnlock);
            List<UnityEngine.Transform> goCells = new List<UnityEngine.Transform>();
            for (; leaderForceCount < leaderForce.Count; ++leaderForceCount )
            {
                TeamLeaderID leader = leaderForce[leaderForceCount];
                UnityEngine.Transform go_cell;

                if (leaderForceCount < gridChildCount)
                {
                    go_cell = goGrid.GetChild(leaderForceCount);
                }
                else
                {
                    go_cell = UtilGO.CreateCell<UnityEngine.Transform>(goGrid.gameObject, string.Format("cell{0}", leaderForceCount), "UI/Defense/Barracks/UI_TeamCell");
                    go_cell.localScale = UnityEngine.Vector3.one;
                    go_cell.gameObject.AddComponent<UI_TeamCell>();
                }

                UI_TeamCell cell = go_cell.GetComponentInChildren<UI_TeamCell>();
                // The first cell matching the guide's team leader is remembered once and kept
                // across later refreshes for CheckGuide.
                if (mGuideItem == null && leader == valriren.Guide.GuideController.Instance.Schoolfield_GuideTeamleaderId) {
                    mGuideItem = cell;
                }
                // Leaders without data, including the Undefine padding, get null data.
                cell.Show(true, leader, !leadersForce.ContainsKey(leader) ? null : leadersForce[leader]);


            }

            // leaderForceCount carries on from the fill loop, so only children past the needed
            // count are collected.
            for (; leaderForceCount < gridChildCount; ++leaderForceCount)
            {
                goCells.Add(goGrid.GetChild(leaderForceCount));
            }

            foreach (UnityEngine.Transform go_notused in goCells)
            {
                go_notused.GetComponent<UI_TeamCell>().Show(false, TeamLeaderID.Undefine, null);
                // Unity destroys objects at the end of the frame, so the cell is hidden first to
                // take effect now.
                Destroy(go_notused.gameObject);
            }
            UIGrid uiGrid = goGrid.GetComponent<UIGrid>();
            // Enabling and repositioning the grid lays out the cells that were added or removed.
            uiGrid.enabled = true;
            uiGrid.Reposition();

            CheckGuide();
        }
        else {
            this.gameObject.SetActive(isShow);
        }
    }

    static int CompareUnlock(TeamLeaderID a, TeamLeaderID b) {
        return UnlockManager.GetUnlockLv(a).CompareTo(UnlockManager.GetUnlockLv(b));
    }

	/// <summary>
	/// 退出按钮的响应函数
	/// </summary>
    public void OnExitBtn()
    {
        UniLog.Log("OnExitBtn");
        BarracksCtrller.Instance.m_callBack.QuitReq();
        this.Show(false);
        // The save trigger is re-enabled before the controller's object goes away.
        BarracksCtrller.Instance.gameObject.GetComponent<UI_TriggerSave>().m_trigger.SetActive(true);
        Destroy(BarracksCtrller.Instance.m_ui_teamConfig.gameObject);
        Destroy(BarracksCtrller.Instance.m_ui_barracks.gameObject);
        Destroy(BarracksCtrller.Instance.gameObject);
        // This still reaches the controller because Destroy only takes effect at the end of the
        // frame.
        BarracksCtrller.Instance.UpgradeProgress();
    }


    //单元分配数量改变了
    public void OnAssignedUnitChanged(TeamLeaderID leader, UnitIDEnum unit)
    {
        // Any assignment change rebuilds the whole list; leader and unit are not used.
        Show(true);
    }

    /// <summary>
    /// Guide steps are tried in order, and the first that returns true ends the check: choosing the
    /// guide leader, then pressing its cell for the instant-unit step, then the exit-button step.
    /// </summary>
    void CheckGuide() {
        if (mGuideItem != null) {
            if (Guide.GuideController.Instance.CheckGuide(GuideIDEnum.US_Schoolfield_ChooseTeamleader, new object[]{mGuideItem})) {
                return;
            }
            if (Guide.GuideController.Instance.NeedGuide(GuideIDEnum.US_Schoolfield_UnitInstant)) {
                mGuideItem.OnCellButton();
                return;
            }
        }
        if (Guide.GuideController.Instance.CheckGuide(GuideIDEnum.US_Schoolfield_TeamleaderExit, new object[]{m_exitButton})) {
            return;
        }
    }
}

}
