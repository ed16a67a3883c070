/*
 * Fills the trap upgrade alert: after the base values it shows an attack-range word from the
 * unit's data, and the current attack with its gain at the next level; Show opens the alert from
 * this class's own prefab path.
 */
using System;
using UnityEngine;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgradeInfoTrap : UI_DBAlertUpgradeInfo
	{
		//--------------------------define------------------------------
		public UILabel m_atkLabel;
		public UISlider m_atkSlider;
		public UILabel m_atkRangeLabel;


		//---------------------------------------------------------
		//							函数
		//-------------------------------------------------------
		public override void SetUIValues(BaseUnit b)
		{
			base.SetUIValues(b);
			UnitData unitData = UnitData.Get(b.unitID);
			if (unitData == null)
			{
				UniLog.LogError("id : " + b.unitID + " . Its data is NULL.");
				return;
			}

			// A range below 100 reads Near, above 450 reads Far, and anything else reads Normal,
			// so 300 gives Normal.
			m_atkRangeLabel.text = unitData.Range < 100f ? "Near" : (unitData.Range > 450f ? "Far" : "Normal");

			BuildingTrapLevelData curLevelData = BuildingTrapLevelData.Get(b.unitID, b.level);
			BuildingTrapLevelData nextLevelData = BuildingTrapLevelData.Get(b.unitID, b.nextLevel);

			// Shows the current attack, then the next-level increase in a second color, so attacks
			// of 40 and 50 give 40+10.
			m_atkLabel.text = string.Format("[a47836]{0}+[fff000]{1}", curLevelData.Atk, nextLevelData.Atk - curLevelData.Atk);
			m_atkSlider.value = curLevelData.Atk / nextLevelData.Atk;
		}

		new public static void Show(BaseUnit b)
		{
			UI_DBAlertUpgrade.Show(b, PrefabPath);
		}
		
		new private static string PrefabPath
		{
			get
			{
				return "UI/Defense/AlertUpgradeInfoTrap";
			}
		}
	}
}
