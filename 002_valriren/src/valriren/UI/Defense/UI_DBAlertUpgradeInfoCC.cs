/*
 * Upgrade info panel for this building type. It shows the HP gain and the experience gained, then
 * refreshes a scrolling grid of buildings the upgrade unlocks. Existing grid children are reused,
 * missing ones are loaded, and surplus ones are destroyed before the grid is repositioned. Its
 * limit checks use the player-level message instead of the base class's message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgradeInfoCC : UI_DBAlertUpgradeInfo
	{
		public UI_Specification m_spec;
		public Transform tGrid;
		public UIScrollView m_scrollView;

		public override void SetUIValues(BaseUnit b)
		{
			base.SetUIValues(b);

			// 特性
			BuildingResLevelData currLevelData = BuildingResLevelData.Get(b.unitID, b.level);
			BuildingResLevelData nextLevelData = BuildingResLevelData.Get(b.unitID, b.nextLevel);
			// 属性
			List<FeatureData> datas = new List<FeatureData>();
			// Shows the current HP plus the increase. For example, 1000 rising to 1200 shows 1000
			// and +200.
			datas.Add(new FeatureData(FeatureType.Hp, ShowType.OneNbrAddOneNbr, currLevelData.Hp, nextLevelData.Hp - currLevelData.Hp));
			datas.Add(new FeatureData(FeatureType.Exp, ShowType.AddOneNbr, nextLevelData.Exp));
			m_spec.Show(true, datas);

			// 解锁了
			List<BuildingUnlockItem> items = DefenseManager.Instance.GetUnlockBuildings();
			int oldItemCount = tGrid.childCount;
			int newItemCount = items.Count;
			UniLog.Log("unlockBuildings.Count: " + items.Count);
			List<Transform> removedItems = new List<Transform>();
			// The first min(old, new) children are reused. The rest are loaded from the cell
			// prefab at unit scale and wired to the scroll view so they can be dragged.
			for(int i=0; i<newItemCount; ++i)
			{
				Transform trans;
				if(i<oldItemCount)
				{
					trans = tGrid.GetChild(i);
				}
				else
				{
					trans = UtilGO.Load("UI/Defense/UI_UnitInBuildingUpCCCell").transform;
					trans.SetParent(tGrid);
					trans.localScale = Vector3.one;
				}
				trans.GetComponent<UI_UnitInBuildingUpCCCell>().Show(true, items[i]);
				trans.GetComponent<UIDragScrollView>().scrollView = m_scrollView;
			}
			// Surplus children are collected first and destroyed in a second loop.
			for(int i=newItemCount; i<oldItemCount; ++i)
			{
				removedItems.Add(tGrid.GetChild(i));
			}
			for(int i=0, length=removedItems.Count; i<length; ++i)
			{
				Transform trans = removedItems[i];
				trans.GetComponent<UI_TeamCell>().Show(false, TeamLeaderID.Undefine, null);
				UnityEngine.Object.Destroy(trans.gameObject);
			}
			UIGrid grid = tGrid.GetComponent<UIGrid>();
			// Re-enables the grid and repositions it so reused, added and removed cells are laid
			// out again.
			grid.enabled = true;
			grid.Reposition();
		}

		/// <summary>
		/// Same limit test as the base class, but with the player-level message.
		/// </summary>
		public override bool CheckLevelLimit(UnitIDEnum id, int level)
		{
			if(DefenseManager.Instance.CheckLevelLimit(id,level) == true)
			{			
				UIAlert.ShowTip("不能升级", string.Format(UtilLocalization.GetDisplayName("PlayerLevelLimited"), level), AlertStyle.Normal);
				return true;
			}
			return false;
		}

		public override string CheckUpgradeLimit(UnitIDEnum id, int level)
		{
			if(DefenseManager.Instance.CheckLevelLimit(id,level) == true)
			{			
				return string.Format(UtilLocalization.GetDisplayName("PlayerLevelLimited"), level);
			}
			return null;
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertUpgrade.Show(b, PrefabPath);
		}
		
		static string PrefabPath
		{
			get { return "UI/Defense/AlertUpgradeInfoCC"; }
		}
	}
}
