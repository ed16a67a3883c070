/*
 * Detail dialog for defense buildings. It sets the title from the unit ID, fills the spec list
 * from GenerateBuildingSpecificationDate in Detail mode, and sets the description. Show creates it
 * under the defense UI root and assigns the unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI.Defense
{
	public class UI_DBAlertDetailAtk : UI_DBAlertDetail
	{
		public UI_Specification m_spec;
		public UILabel m_descLabel;

		protected override void SetUIValues()
		{
			base.SetUIValues();

			// 标题
			this.Title = UtilLocalization.GetDisplayName(mUnit.unitID);

			// 属性
			List<FeatureData> datas = UI_Specification.GenerateBuildingSpecificationDate(UI_BuildingType.Def, mUnit, UIInfoType.Detail);
			m_spec.Show(true, datas);

			// 描述
			m_descLabel.text = DisplayDesc(mUnit.unitID);
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertDetailAtk ui = UtilUI.AddChild<UI_DBAlertDetailAtk>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
		}

		static string PrefabPath
		{
			get { return "UI/Defense/AlertDetailAtk"; }
		}
	}
}
