/*
 * Detail dialog for this building type. It lists HP, then stored amount against capacity for each
 * resource the player has activated, using the level config for the unit's current level. The
 * title and rows appear only when BuildingData exists for the unit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren.UI.Defense
{
	public class UI_DBAlertDetailCC : UI_DBAlertDetail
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

				// 属性
				BuildingResLevelData bdData = BuildingResLevelData.Get(mUnit.unitID, mUnit.level);
				// When level config is missing, the error is logged and also written into the
				// description, and no spec rows are shown.
				if( bdData == null )
				{
					UniLog.LogErrorFormat("{0}{1} config data NOT FOUND", mUnit.unitID, mUnit.level);
					m_descLabel.text = string.Format("{0}{1} config data NOT FOUND", mUnit.unitID, mUnit.level);
					return;
				}
				List<FeatureData> datas = new List<FeatureData>();
				datas.Add(new FeatureData(FeatureType.Hp, ShowType.OneNbr, bdData.Hp));
				UserAssets userAsset = GameMgr.Data.userAsset;
				// None is skipped, and so is any resource not activated for the player. Both
				// storage arrays are indexed by the enum's integer value, so they must be sized to
				// cover every ResourceType.
				foreach(ResourceType t in System.Enum.GetValues(typeof(ResourceType)))
				{
					if( t != ResourceType.None && userAsset.IsResActived(t) )
					{
						datas.Add(new FeatureData(SiegeConfig.ResourcesInfo[t].featureType, ShowType.OneNbrToOneNbr,
						                          mUnit.cacheData.storages[(int)t], bdData.Storages[(int)t]));
					}
				}
				m_spec.Show(true, datas);

				// 描述
				m_descLabel.text = DisplayDesc(mUnit.unitID);
			}
		}

		static public void Show(BaseUnit b)
		{
			UI_DBAlertDetailCC ui = UtilUI.AddChild<UI_DBAlertDetailCC>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
		}
		
		static string PrefabPath
		{
			get { return "UI/Defense/AlertDetailCC"; }
		}
	}
}
