/*
 * Wrap list of buildable defense units for the selected tab. A tab change rebuilds mDataList,
 * reloads, resets the position and runs any pending guide step. GuideItemType, called from Show,
 * records the guide building id; RefreshListData puts that unit first, and StartGuide passes its
 * item to the guide controller.
 */
using System;
using System.Collections.Generic;
using valriren.Guide;
using valriren.UI.Framework;
using UnityEngine;

namespace valriren
{
	public class UI_DB_BuildingList : UIWrapList
	{
		
		private UI_ModalBg mModalBg;
		private List<DefenseUnitData> mDataList;
		//----------------------------------------------------
		// Guide
		//----------------------------------------------------
		UnitIDEnum mGuideBuildingId;
		UI_DB_BuildingsItem mGuideItem;

		public Action<bool, DefenseBuildingType> OnBuildingsPanelShow = (a, b) => { };

		protected override void OnAwake()
		{
			base.OnAwake();
			
			mModalBg = GetComponentInChildren<UI_ModalBg>();
			if ( mModalBg )
			{
				mModalBg.OnClickCallback += HandleOnCancel;
			}

			UI_DB_TabButton.OnTabChange += 	HandleOnTabChange;
			
			mDataList = new List<DefenseUnitData>();
		}
		
		void OnDestroy()
		{
			if ( mModalBg )
			{
				mModalBg.OnClickCallback -= HandleOnCancel;
			}
			
			UI_DB_TabButton.OnTabChange -= HandleOnTabChange;
		}
		
		protected override void OnStart()
		{									
			base.OnStart();

		}

		public void Show(bool toShow)
		{
			// Arms the entry tweens for the next tab reload; hiding disarms them.
			UI_DB_BuildingsItem.Animating = toShow;
			
			gameObject.SetActive(toShow);

            OnBuildingsPanelShow(toShow, GuideItemType(GuideController.Instance.BuildingId));
		}
		
		void HandleOnCancel()
		{
			Show(false);
		}

		void HandleOnTabChange(DefenseBuildingType type)
		{
			// Entry tweens stay on only if they were already armed and the tab is Atk. Binds made
			// inside ReloadData see the flag, and it is cleared afterwards so later binds do not
			// animate.
			UI_DB_BuildingsItem.Animating = UI_DB_BuildingsItem.Animating && (type == DefenseBuildingType.Atk);
			
			RefreshListData(DefenseManager.Instance.GetList(type));
			ReloadData();
			UI_DB_BuildingsItem.Animating = false;
			ResetPosition();

			StartGuide();
		}
		
		
		//初始化存储池中未建造的DefenseUnitData。
		void RefreshListData(List<DefenseUnitData> list)
		{
			// The order is buildable units with the guide unit first, then units at their count
			// limit, so [A, B at limit, C guide] becomes [C, A, B]. Null and unbuildable entries
			// are dropped.
			mDataList.Clear();
			List<DefenseUnitData> finalItems = new List<DefenseUnitData>();
			
			for (int i = 0, j = list.Count; i < j; i++)
			{
				if ( list[i] == null ) 
					continue;
				
				// 建造条件是否达到
				if ( !list[i].isBuildable ) 
					continue;

				if ( list[i].IsCountLimit )
				{
					finalItems.Add(list[i]);
					continue;
				}

				// 建造条件达到,引导建造状态下的建筑，放置到最前面
				if ( IsGuideItem(list[i].id))
					mDataList.Insert(0, list[i]);
				else
					mDataList.Add(list[i]);
			}
			
			mDataList.AddRange(finalItems);
		}

		void ResetGuide()
		{
			mGuideItem = null;
			mGuideBuildingId = UnitIDEnum.None;
		}

		void StartGuide()
		{
			if (mGuideBuildingId == UnitIDEnum.None)
				return;

			UI_DB_BuildingsItem[] items = FindObjectsOfType<UI_DB_BuildingsItem>();
			for (int i = 0, j = items.Length; i < j; i++)
			{
				mGuideItem = items[i];
				if (mGuideItem.BuildingId == mGuideBuildingId)
				{
                    valriren.Guide.GuideController.Instance.CheckBuildList(mGuideBuildingId, new object[] { mGuideItem.gameObject, mGuideItem.Button });
					break;
				}
			}

			// ResetGuide runs whether or not a match was found, so each recorded id is tried once.
			ResetGuide();
		}


		DefenseBuildingType GuideItemType(UnitIDEnum id)
		{
			// No guide building means the Atk tab and keeps any earlier recorded id; an id without
			// defense data also falls back to Atk.
			if (id == UnitIDEnum.None)
				return DefenseBuildingType.Atk;
    
			ResetGuide();
			mGuideBuildingId = id;

			DefenseUnitData data = DefenseManager.Instance.GetDefenseData(id);
			if (data == null)
				return DefenseBuildingType.Atk;

			return data.type;
		}
		


		bool IsGuideItem(UnitIDEnum id)
		{
			return (mGuideBuildingId != UnitIDEnum.None) && (id == mGuideBuildingId);
		}

		//--------------------------------------------------------
		//-------------------------事件
		//--------------------------------------------------------
		public override int Count()
		{
			return mDataList.Count;
		}
		
		public override GameObject ItemPrefab()
		{
			return UI_DB_BuildingsItem.Prefab;
		}
		
		public override int ItemWidth()
		{
			return UI_DB_BuildingsItem.Width;
		}
		
		public override int ItemHeight()
		{
			return UI_DB_BuildingsItem.Height;
		}

		public override void UpdateItem(UIWrapItem item, int realIndex)
		{
			// Indexes past the data are ignored, and so are items of another type.
			if ( mDataList == null || mDataList.Count <= realIndex)
				return;
			
			UI_DB_BuildingsItem itemData = item as UI_DB_BuildingsItem;
			if (itemData)
			{
				itemData.BindData(mDataList[realIndex], realIndex, this);
			}
		}
		
		public override void OnMove()
		{
			// Raises OnListMoved, which bound items use to close their detail panels.
			OnListMoved();
		}

	}
}
