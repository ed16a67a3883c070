/*
 * Detail dialog for resource-type buildings. When BuildingData exists, it sets the title, an icon
 * named after the unit ID, spec rows generated in Res/Detail mode, and the description. Show
 * creates it under the defense UI root and assigns the unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI.Defense
{
	public class UI_DBAlertDetailRes : UI_DBAlertDetail
	{
		public UI_Specification m_spec;
		public UILabel m_descLabel;

		protected override void SetUIValues()
		{
			base.SetUIValues();
			
			BuildingData data = BuildingData.Get(mUnit.unitID);
			if( data != null )
			{
				// 标题
				this.Title = UtilLocalization.GetDisplayName(mUnit.unitID);

				// 图标
				this.m_iconSprite.spriteName = mUnit.unitID.ToString();

				// 属性
				List<FeatureData> datas = UI_Specification.GenerateBuildingSpecificationDate(UI_BuildingType.Res, mUnit, UIInfoType.Detail);
				m_spec.Show(true, datas);

				// 描述
				m_descLabel.text = DisplayDesc(mUnit.unitID);
			}
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertDetailRes ui = UtilUI.AddChild<UI_DBAlertDetailRes>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
		}
		
		static string PrefabPath
		{
			get { return "UI/Defense/AlertDetailRes"; }
		}
	}
}
