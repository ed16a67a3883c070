/*
 * Coordinates the barracks screen. Start spawns the barracks, team-config and unit-detail panels
 * under the defense UI root and leaves only the barracks panel visible. The military data and the
 * callback interface are supplied through SetData and SetInterface. Static helpers reach the
 * controller through Instance and read per-leader data from m_data.m_leadersForce. They compare
 * each leader's default unit table with the counts the team would have once creation finishes.
 * Requests leave through m_callBack, and OnClosed fires when the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using valriren;
using valriren.UI;

namespace valriren {

/// <summary>
/// 暂时只做了建兵
/// </summary>
public class BarracksCtrller : MonoBehaviour
{
	/// <summary>
	/// Starts as an empty delegate, so OnDestroy can invoke it without a null check; handlers added
	/// with += run when this object is destroyed.
	/// </summary>
	public Action OnClosed = delegate() {};
	static BarracksCtrller m_instance;
    public IMilitaryAssignmentUICallBack m_callBack;
	
	
	public MilitaryAssignmentData m_data;

	//UI
	public UI_Barracks m_ui_barracks;
	public UI_TeamConfig m_ui_teamConfig;
	public UI_UnitDetail m_ui_unitDetail;	//not belong to barracks, but technology center

	public TeamLeaderID m_repairTeamLeader;

	/// <summary>
	/// Unity builds MonoBehaviours through this constructor, so Instance points at whichever
	/// BarracksCtrller was constructed last, and every static helper below depends on it.
	/// </summary>
	BarracksCtrller(){
		m_instance = this;
	}
	

	public static BarracksCtrller Instance{
		get
		{
			return m_instance;
		}
	}
	// Use this for initialization
	void Start ()
	{
		Initiate();
	}

	void OnDestroy(){
		OnClosed();
	}

	//ui初始化
	public void Initiate()
	{
		//UI
		var goUI = UtilUI.AddChild(UI_Defense.Instance.transform, "UI/Defense/Barracks/UI_Barracks", false);
		m_ui_barracks = goUI.GetComponent<UI_Barracks>();

		var goUI_TeamConfig = UtilUI.AddChild(UI_Defense.Instance.transform, "UI/Defense/Barracks/UI_TeamConfig", false);
		m_ui_teamConfig = goUI_TeamConfig.GetComponent<UI_TeamConfig>();

		// A detail panel that is already assigned is reused instead of spawning another.
		if(m_ui_unitDetail == null){
			var goUnitDetail = UtilUI.AddChild(UI_Defense.Instance.transform, "UI/Defense/TechCenter/UI_UnitDetail", false);
			m_ui_unitDetail = goUnitDetail.GetComponent<UI_UnitDetail>();
		}

		m_ui_unitDetail.Show(false, UI_UnitType.None, null);
		m_ui_teamConfig.Show(false);
		m_ui_barracks.Show(true);
	}

    public void SetInterface(IMilitaryAssignmentUICallBack callBack)
    {
        m_callBack = callBack;
    }

    public void SetData(MilitaryAssignmentData data)
    {
        m_data = data;
    }

    //单位分配改变
    public void OnAssignedUnitChanged(TeamLeaderID leader, UnitIDEnum unit)
    {
        // Only one panel is refreshed; team config is checked first, so when both are active the
        // barracks panel is not notified.
        if (m_ui_teamConfig.gameObject.activeSelf)
        {
            m_ui_teamConfig.OnAssignedUnitChanged(leader, unit);
        }
        else if(m_ui_barracks.gameObject.activeSelf)
        {
            m_ui_barracks.OnAssignedUnitChanged(leader, unit);
        }
    }

	public void CreateUnitFailedReason(CreateUnitResult reason ,
	                                   BuyResourceItem para,UnitIDEnum unitID)
    {
        List<BuyResourceItem> items;
		// Only NotEnoughResource with a non-null resource item leads to a buy prompt; every other
		// case does nothing.
		switch(reason)
        {
		case CreateUnitResult.NotEnoughResource:
		{
			if (para != null)
			{
                List<BuyResourceItem> resourceItems = new List<BuyResourceItem>();
                resourceItems.Add(para);

                items = resourceItems;

				// An Undefined unit means the failure came from a team repair, so a purchase
				// retries RepairTeam for m_repairTeamLeader; otherwise the purchase goes to the
				// unit cell last pressed in the team config panel.
				if (unitID == UnitIDEnum.Undefined) {
					UI_AlertBuy.ShowNotCharge(UtilLocalization.GetDisplayDesc("BuyUnit"), items, RepairTeamByDiamond);
				}else{
					UI_UnitCell cell = m_ui_teamConfig.m_lastPressedUnitCell;
					UI_AlertBuy.ShowNotCharge(UtilLocalization.GetDisplayDesc("BuyUnit"), items, cell.CreateUnitByDiamond);
				}
			}

		}
			break;
		}
	}

	private void RepairTeamByDiamond(int diamond){
		RepairTeam(m_repairTeamLeader, true);
	}
	//==========数据改变相关的方法==================================================
	//钻石 
	public void OnDiamondChanged(int changeNum)
    {

    }

	//水晶
	public void OnCrystalChanged(int changeNum)
    {

    }

	//上次方式失败重新投递
	public void Requeue()
    {
    }

	public static void RepairTeam(TeamLeaderID leader, bool useDiamond = false)
    {
		// The leader is stored so that RepairTeamByDiamond can retry the same team after diamonds
		// are spent.
		Instance.m_repairTeamLeader = leader;
        // SetData must have run first, and the leader must be a key of m_leadersForce, or the
        // Dictionary indexer throws.
        LeaderMilitaryData data = Instance.m_data.m_leadersForce[leader];
        List<UnitIDEnum> defaultAssignedUnitsEnums = new List<UnitIDEnum>();
        foreach (UnitIDEnum unit in data.m_defaultAssignedUnits.Keys)
        {
            if (data.m_defaultAssignedUnits[unit] > 0)
            {
                defaultAssignedUnitsEnums.Add(unit);
            }
        }

        int num = 0;
        foreach (UnitIDEnum unit in defaultAssignedUnitsEnums)
        {
            int defaultNum = data.m_defaultAssignedUnits[unit];
            int creatingNum = !data.UnitsIfFinishedCreating.ContainsKey(unit) ? 0 : data.UnitsIfFinishedCreating[unit];

			// num is overwritten for each unit, and the loop stops at the first shortfall, so a
			// request is sent if any default unit type is short. Example: defaults {A:3, B:2} and
			// finishing counts {A:3, B:1} give num 1 at B whatever the order.
			num = defaultNum - creatingNum;
            if (num > 0)
                break;
        }
        if (num > 0)
        {
                Instance.m_callBack.LeaderCreateUnitByDefault(leader, useDiamond);
        }
    }

	//是否可以修补队伍ui
	public static bool IsNeedRepairTeam(TeamLeaderID leader)
	{

        LeaderMilitaryData data = Instance.m_data.m_leadersForce[leader];
        List<UnitIDEnum> defaultAssignedUnitsEnums = new List<UnitIDEnum>();
        foreach (UnitIDEnum unit in data.m_defaultAssignedUnits.Keys)
        {
            if (data.m_defaultAssignedUnits[unit] > 0)
            {
                defaultAssignedUnitsEnums.Add(unit);
            }
        }

		//是否有默认配置单位不在分配列表中
		foreach(UnitIDEnum unit in data.UnitsIfFinishedCreating.Keys)
		{
			if(!defaultAssignedUnitsEnums.Contains(unit))
				return false;
		}

		int num = 0;
        foreach (UnitIDEnum unit in defaultAssignedUnitsEnums)
        {
			//默认生产表
            int defaultNum = data.m_defaultAssignedUnits[unit];
			//完成创建后队伍单位数
			int creatingNum = !data.UnitsIfFinishedCreating.ContainsKey(unit) ? 0 : data.UnitsIfFinishedCreating[unit];
			num = defaultNum - creatingNum;
			//默认单位数大于现在队伍单位数，可补充
            if (num > 0)
                return true;
        }
		return false;
	}



	//立即完成创建
	public static void FinishMake(TeamLeaderID leader)
	{
		LeaderMilitaryData data = Instance.m_data.m_leadersForce[leader];
		UnitIDEnum[] makingUnit = new UnitIDEnum[data.m_creatingUnits.Keys.Count];
		data.m_creatingUnits.Keys.CopyTo(makingUnit, 0);

        // Only the leader is sent; the server side of the callback decides which units finish.
        Instance.m_callBack.LeaderCreateUnitImmediatelyReq(leader);

	}

    /// <summary>
    /// A leader with no level entry reports 0.
    /// </summary>
    public static int GetLeadersLv(TeamLeaderID leader)
    {
        if (Instance.m_data.m_allLeadersLevel.ContainsKey(leader))
            return Instance.m_data.m_allLeadersLevel[leader];
        return 0;
    }

    /// <summary>
    /// Adds or removes the US_Schoolfield task progress entry according to whether m_data reports
    /// units being made.
    /// </summary>
    public void UpgradeProgress() {
        if (m_data.isUnitsMaking) {
            TaskProgressCtrller.AddProgress(UnitIDEnum.US_Schoolfield);
        } else {
            TaskProgressCtrller.RemoveProgress(UnitIDEnum.US_Schoolfield);
        }
    }
}

}
