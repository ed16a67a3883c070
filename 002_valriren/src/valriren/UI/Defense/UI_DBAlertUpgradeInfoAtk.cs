/*
 * Upgrade info panel for defense buildings. It fills its spec rows in Def/Upgrade mode. Show opens
 * UI_DBAlertUpgrade with this panel's prefab, so the dialog's mInfo is this type.
 */
using UnityEngine;
using System.Collections.Generic;

using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgradeInfoAtk : UI_DBAlertUpgradeInfo
	{
		public UI_Specification m_spec;

		public override void SetUIValues(BaseUnit b)
		{
			base.SetUIValues(b);
						
			// 属性
			List<FeatureData> datas = UI_Specification.GenerateBuildingSpecificationDate(UI_BuildingType.Def, b, UIInfoType.Upgrade);
			m_spec.Show(true, datas);
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertUpgrade.Show(b, PrefabPath);
		}

		static string PrefabPath
		{
			get { return "UI/Defense/AlertUpgradeInfoAtk"; }
		}
	}
}
