/*
 * Upgrade info panel for resource buildings. It fills its spec rows in Res/Upgrade mode. Only the
 * tech center also shows a scrolling grid. That grid lists the units, then the traps, then the
 * skills limited by tech center level, reusing grid children, loading missing ones and destroying
 * extras. For any other building, the scroll view and its arrows are hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgradeInfoRes : UI_DBAlertUpgradeInfo
	{
		public UI_Specification m_spec;
		public Transform tGrid;
		public UIScrollView m_scrollView;
		public UISprite m_lArrow;
		public UISprite m_rArrow;

		/// <summary>
		/// Does not call the base SetUIValues, which is empty.
		/// </summary>
		public override void SetUIValues (BaseUnit b)
		{
			// 属性
			List<FeatureData> datas = UI_Specification.GenerateBuildingSpecificationDate(UI_BuildingType.Res, b, UIInfoType.Upgrade);
			m_spec.Show(true, datas);

			// 解锁了
			if(b.unitID == UnitIDEnum.US_TechCenter)
			{
				ShowScrollView(true);
				// Entries are built in a fixed order: units, then traps, then skills. Each is
				// tagged with its type and its ID cast to int.
				List<UI_UnitTypeAndID> newAllowUpgradeUnits = new List<UI_UnitTypeAndID>();
				List<UnitIDEnum> units = TechLevelUpMgr.GetInstance().Data.unitsLimitByTechCenterLevel;
				List<UnitIDEnum> traps = TechLevelUpMgr.GetInstance().Data.trapsLimitByTechCenterLevel;
				List<SkillIDEnum> skills = TechLevelUpMgr.GetInstance().Data.skillsLimitByTechCenterLevel;
				for(int i=0, length=units.Count; i<length; ++i)
				{
					newAllowUpgradeUnits.Add(new UI_UnitTypeAndID(UI_UnitType.Unit, (int)units[i]));
				}
				for(int i=0, length=traps.Count; i<length; ++i)
				{
					newAllowUpgradeUnits.Add(new UI_UnitTypeAndID(UI_UnitType.Mine, (int)traps[i]));
				}
				for(int i=0, length=skills.Count; i<length; ++i)
				{
					newAllowUpgradeUnits.Add(new UI_UnitTypeAndID(UI_UnitType.Skill, (int)skills[i]));
				}
				int oldItemCount = tGrid.childCount;
				int newItemCount = newAllowUpgradeUnits.Count;
				UniLog.Log("newAllowUpgradeUnits.Count: " + newAllowUpgradeUnits.Count);
				List<Transform> removedItems = new List<Transform>();
				// Reuses existing children up to the new count and loads cell prefabs for the
				// rest, each wired to the scroll view.
				for(int i=0; i<newItemCount; ++i)
				{
					Transform trans;
					if(i<oldItemCount)
					{
						trans = tGrid.GetChild(i);
					}
					else
					{
						trans = UtilGO.Load("UI/Defense/UI_UnitInBuildingUpTCCell").transform;
						trans.SetParent(tGrid);
						trans.localScale = Vector3.one;
					}
					trans.GetComponent<UI_UnitInBuildingUpTCCell>().Show(true, newAllowUpgradeUnits[i]);
					trans.GetComponent<UIDragScrollView>().scrollView = m_scrollView;
				}
				// Children past the new count are collected, then destroyed.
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
				// Re-enables the grid and repositions it after the cell changes.
				UIGrid grid = tGrid.GetComponent<UIGrid>();
				grid.enabled = true;
				grid.Reposition();
			}
			else
			{
				ShowScrollView(false);
			}
		}

		/// <summary>
		/// Shows or hides the scroll view and both arrows together, so they never get out of step.
		/// </summary>
		void ShowScrollView(bool isShow)
		{
			m_scrollView.gameObject.SetActive(isShow);
			m_lArrow.gameObject.SetActive(isShow);
			m_rArrow.gameObject.SetActive(isShow);
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertUpgrade.Show(b, PrefabPath);
		}
		
		static string PrefabPath
		{
			get { return "UI/Defense/AlertUpgradeInfoRes"; }
		}
	}
}
