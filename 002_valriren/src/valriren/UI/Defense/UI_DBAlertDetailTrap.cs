/*
 * Detail dialog for traps. It looks up the trap's level info in TechLevelUpMgr, then uses that
 * info both for the description and for spec rows in Mine/Detail mode. Nothing is filled when
 * UnitData has no entry for the unit.
 */
using System.Collections.Generic;

using UnityEngine;

namespace valriren.UI.Defense
{
	public class UI_DBAlertDetailTrap : UI_DBAlertDetail
	{
		public UI_Specification m_spec;
		public UILabel m_descLabel;
		
		protected override void SetUIValues()
		{
			base.SetUIValues();

			UnitData data = UnitData.Get(mUnit.unitID);
			if( data != null )
			{
				// 标题
				this.Title = UtilLocalization.GetDisplayName(mUnit.unitID);

				// 属性
				TrapLevelUpInfo levelInfo = TechLevelUpMgr.GetInstance().Data.m_traps[mUnit.unitID];
				// Unlike the other detail dialogs, the description comes from the trap level info,
				// not from DisplayDesc.
				m_descLabel.text = levelInfo.Description;
				List<FeatureData> datas = UI_Specification.GenerateSpecificationDate(UI_UnitType.Mine, levelInfo, UIInfoType.Detail);
				m_spec.Show(true, datas);
			}
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertDetailTrap ui = UtilUI.AddChild<UI_DBAlertDetailTrap>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
		}
		
		static string PrefabPath
		{
			get { return "UI/Defense/AlertDetailTrap"; }
		}
	}
}
