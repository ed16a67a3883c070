/*
 * Lets the player pay diamonds for one of three things on a defense building. It can skip the rest
 * of the unit's own build or upgrade, buy an upgrade outright, or finish another building that is
 * still in progress so this unit's job can start. Show creates the dialog and stores the unit, the
 * alert type and optional yes/no callbacks. SetUIValues then starts a repeating UpdateCostUI,
 * which recomputes the title, the text and mCost on each tick. For the busy types,
 * UI_DB_CostRes.PreCost prices any missing resources. Its callback adds those diamonds to mCost,
 * lays out resource icons and writes the cost and diamond split onto the unit's cacheData.
 * OnDiamondButton later reads that split back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using valriren.Guide;
using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertBuyTime : UI_DBAlert
	{
		public UIButton m_diamondButton;
		public UILabel m_diamondLabel;
		public UILabel m_contentLabel;

		// resource
		const float mItemX = 100f;
		/// <summary>
		/// Grid cell size for BuyResUI. For 2 columns, startX = -2*240*0.5 + 100 = -140, so the
		/// icons sit at x = -140 and x = 100.
		/// </summary>
		const float mItemWidth = 240f;
		const float mItemHeight = 60f;
		const string mItemPrefab = "UI/Defense/BuyResItem";
		/// <summary>
		/// Icon transforms created by AddRes. The whole list is replaced whenever BuyResUI gets a
		/// non-empty item list.
		/// </summary>
		List<Transform> mRes;

		/// <summary>
		/// Reset at the start of every UpdateCostUI tick. For busy types, PreCost may add the
		/// resource diamonds on top of the time cost.
		/// </summary>
		int mCost = 0;
		UIDBPropsAlertType mAlertType;

		/// <summary>
		/// Both callbacks receive the unit. The no callback runs from OnClose, and the yes callback
		/// runs only after a successful busy purchase.
		/// </summary>
		Action<BaseUnit> mYesCallback;
		Action<BaseUnit> mNoCallback;

		protected override void OnAwake()
		{
			base.OnAwake();
			EventDelegate.Add(m_diamondButton.onClick, OnDiamondButton);
		}

		/// <summary>
		/// Unsubscribes the button and drops the unit and callbacks so no handler keeps them alive
		/// after teardown.
		/// </summary>
		protected override void Terminate()
		{
			EventDelegate.Remove(m_diamondButton.onClick, OnDiamondButton);
			mYesCallback = null;
			mNoCallback = null;
			mUnit = null;
			base.Terminate();
		}

		/// <summary>
		/// Stops the repeating refresh, then reports a decline. The busy purchase branch clears
		/// mNoCallback before it closes, so a completed purchase is not reported here.
		/// </summary>
		protected override void OnClose()
		{
			base.CancelInvoke("UpdateCostUI");
			if( mNoCallback != null )	{ mNoCallback(mUnit); }
			mYesCallback = null;
			mNoCallback = null;
			mUnit = null;
		}

		protected override void SetUIValues()
		{
			// Cancelling first keeps repeated SetUIValues calls from stacking timers. The 0 delay
			// fills the labels on the first frame, and RateOfTime sets how often the cost shrinks.
			base.CancelInvoke("UpdateCostUI");
			base.InvokeRepeating("UpdateCostUI", 0f, UtilDiamond.RateOfTime());

			// call guide
			GuideController.Instance.CheckUseDiamond(mUnit.unitID, this);
		}
		
		private void UpdateCostUI()
		{
			// Time costs use the remaining time, total minus DefenseManager's progressTime. For
			// example, BuildTime 600 with progressTime 450 prices CostOfTime(150).
			mCost = 0;
			if( mAlertType == UIDBPropsAlertType.CompleteBuild ||
			    mAlertType == UIDBPropsAlertType.CompleteUpgrade)
			{
				// For both complete types, the branch taken follows the unit's actual state, not
				// the requested type.
				if( mUnit.cacheData.state == DefenseBuildingState.Building )
				{
					this.Title = UtilLocalization.GetDisplayName("CompleteBuild");
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("CompleteBuild"),
					                                    GetDisplayName(mUnit.DefenseData));
					mCost = UtilDiamond.CostOfTime(mUnit.BuildTime - DefenseManager.Instance.progressTime);
				}
				else
				{
					this.Title = UtilLocalization.GetDisplayName("CompleteUpgrade");
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("CompleteUpgrade"),
					                                    GetDisplayName(mUnit.DefenseData));
					mCost = UtilDiamond.CostOfTime(mUnit.UpgradeTime - DefenseManager.Instance.progressTime);
				}
			}
			else if( mAlertType == UIDBPropsAlertType.DirectUpgrade )
			{
				this.Title = UtilLocalization.GetDisplayName("CompleteUpgrade");
				m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("CompleteUpgrade"),
				                                    GetDisplayName(mUnit.DefenseData));
				// if DefenseBuildingBar is active while show this alert, should not re cost!
				mCost = UtilDiamond.CostOfBuildingDirectlyUpgrade(mUnit.UpgradeCost, mUnit.UpgradeTime);
			}
			else if( mAlertType == UIDBPropsAlertType.BusyToBuild ||
			         mAlertType == UIDBPropsAlertType.BusyToUpgrade )
			{
				// The busy types price the building currently in progress, using its own build or
				// upgrade time, not the time of mUnit.
				BaseUnit progressUnit = DefenseManager.Instance.progressBuilding;
				int spendTime = 0;
				if( progressUnit.cacheData.state == DefenseBuildingState.Building )
				{
					spendTime = progressUnit.BuildTime;
				}
				else
				{
					spendTime = progressUnit.UpgradeTime;
				}
				mCost = UtilDiamond.CostOfTime(spendTime - DefenseManager.Instance.progressTime);

				Title = UtilLocalization.GetDisplayName("Busy");
				// busy buy compute res cost
				if( mAlertType == UIDBPropsAlertType.BusyToBuild )
				{
					// A new building is costed at level 1. An upgrade is costed at nextLevel.
					UI_DB_CostRes.PreCost(mUnit, 1, PreCost);
				}
				else
				{
					UI_DB_CostRes.PreCost(mUnit, mUnit.nextLevel, PreCost);
				}
			}
			// An unrecognised alert type leaves mCost at 0 here.
			m_diamondLabel.text = mCost.ToString();
		}

		/// <summary>
		/// _diamond is the price of the missing resources. It is added to the time cost. _diamond
		/// and _res are stored on cacheData, where OnDiamondButton subtracts them back out and
		/// UI_DBAlertUpgrade.StartUpgrade spends them.
		/// </summary>
		private void PreCost(int _diamond, List<BuyResourceItem> _items, List<int> _res)
		{
			if( _diamond > 0 )
			{
				mCost += _diamond;
				BuyResUI(_items);
			}
			SetContent(mAlertType, (_diamond > 0));

			mUnit.cacheData.cost = _res;
			mUnit.cacheData.diamond = _diamond;
		}

		/// <summary>
		/// Picks the "Buy" variant of the text when resources must also be bought. Types other than
		/// the two busy ones leave the label unchanged.
		/// </summary>
		private void SetContent(UIDBPropsAlertType type, bool needBuy)
		{
			if( type == UIDBPropsAlertType.BusyToBuild )
			{
				if( needBuy )
				{
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("BusyBuy2Build"),
					                                    UtilLocalization.GetDisplayName(mUnit.unitID));
				}
				else
				{
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("Busy2Build"),
					                                    UtilLocalization.GetDisplayName(mUnit.unitID));
				}
			}
			else if( type == UIDBPropsAlertType.BusyToUpgrade )
			{
				if( needBuy )
				{
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("BusyBuy2Upgrade"),
					                                    UtilLocalization.GetDisplayName(mUnit.unitID));
				}
				else
				{
					m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("Busy2Upgrade"),
					                                    UtilLocalization.GetDisplayName(mUnit.unitID));
				}
			}
		}

		/// <summary>
		/// Layout rule: 1 to 3 icons go in one row, 4 go in a 2x2 grid, and more go in 3 columns
		/// with ceil(n/3) rows. For 5 icons, startX = -360 + 100 = -260, row 0 is at x -260, -20
		/// and 220, and row 1 is at y -60. A null or empty list keeps the old icons.
		/// </summary>
		private void BuyResUI(List<BuyResourceItem> items)
		{
			if( items != null && items.Count > 0 )
			{
				// The list is rebuilt on every call, so earlier icons are destroyed first.
				if( mRes != null )
				{
					for(int i = 0; i < mRes.Count; ++i)
					{
						if( mRes[i] != null ) { Destroy(mRes[i].gameObject); }
					}
				}
				mRes = new List<Transform>();

				for(int i = 0, length = items.Count; i < length; ++i) {
					AddRes(items[i]);
				}

				// Counts only the icons AddRes actually created, since it skips null items and
				// items with zero count.
				int col = mRes.Count;
				int row = 1;
				if( mRes.Count == 4 )
				{
					col = 2;
					row = 2;
				}
				else if( mRes.Count > 4 )
				{
					col = 3;
					row = Mathf.CeilToInt((float)mRes.Count/(float)col);
				}
				float startX = (-col*mItemWidth*0.5f) + mItemX;
				for(int r = 0; r < row; ++r)
				{
					for(int c = 0; c < col; ++c)
					{
						int i = r*col+c;
						if( i < mRes.Count )
						{
							mRes[i].localPosition = new Vector3(startX + mItemWidth*c, -mItemHeight*r, 0f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds nothing for a null item or a non-positive count. The sprite name is "res_" followed
		/// by the resource type.
		/// </summary>
		private void AddRes(BuyResourceItem item)
		{
			if( item == null )    { return; }
			if( item.count <= 0 ) { return; }
			GameObject iconObj = UtilUI.AddChild(this.transform, mItemPrefab, false);
			UISprite iconSprite = iconObj.GetComponent<UISprite>();
			UILabel countLabel = iconObj.GetComponentInChildren<UILabel>();

			iconSprite.spriteName = "res_" + item.type;
			countLabel.text = item.count.ToString();
			mRes.Add(iconObj.transform);
		}

		private string GetDisplayName(DefenseUnitData data)
		{
			return UtilLocalization.GetDisplayName(data.id);
		}

		private void OnDiamondButton()
		{
			// check diamond enough?
			if( GameMgr.Data.userAsset.diamond < mCost )
			{
				UtilDiamond.ShowLack();
				Close();
				return;
			}

			if( mAlertType == UIDBPropsAlertType.CompleteBuild ||
			    mAlertType == UIDBPropsAlertType.CompleteUpgrade )
			{
				DefenseManager.Instance.FinishInstantly(mUnit, mCost);
				UI_TouchOnDefense.Instance.CurrentUnit = null;
				mDefenseUI.m_progress.Done();
			}
			else if( mAlertType == UIDBPropsAlertType.DirectUpgrade )
			{
				// Direct upgrade: collects first, spends the full mCost, records it on cacheData,
				// upgrades, then finishes the progress at once and saves.
				DefenseManager.Instance.DoCollectByUpgradeButton(mUnit);
				// cost diamond
				GameMgr.Data.userAsset.CostDiamond(mCost);
				mUnit.cacheData.diamond = mCost;

				DefenseManager.Instance.UpgradeBuilding(mUnit, true);

				mUnit.ProgressDone();
				mDefenseUI.UpdateFocusUI(mUnit != null);
				UI_TouchOnDefense.Instance.Save();
			}
			else if( mAlertType == UIDBPropsAlertType.BusyToBuild ||
			         mAlertType == UIDBPropsAlertType.BusyToUpgrade )
			{
				// Only the time portion is passed on: mCost minus the resource diamonds PreCost
				// stored. For example, 50 total with 20 for resources sends 30. The yes callback
				// then starts the job that was waiting.
				DefenseManager.Instance.FinishInstantly(DefenseManager.Instance.progressBuilding, mCost - mUnit.cacheData.diamond);
				mNoCallback = null;
				mDefenseUI.m_progress.Done();
				if( mYesCallback != null )	{ mYesCallback(mUnit); }
			}
			else
			{
				UniLog.LogErrorFormat("UI_DBAlertBuyTime.OnDiamondButton unknown type : {0}", mAlertType);
			}
			Close();
		}

		static public UI_DBAlertBuyTime Show(BaseUnit b, UIDBPropsAlertType type)
		{
			return Show(b, type, null, null);
		}

		/// <summary>
		/// The creation fields are assigned right after AddChild. SetUIValues and the button
		/// handler read them.
		/// </summary>
		static public UI_DBAlertBuyTime Show(BaseUnit b, UIDBPropsAlertType type,
		                                     Action<BaseUnit> yesCallback, Action<BaseUnit> noCallback)
		{
			UI_DBAlertBuyTime ui = UtilUI.AddChild<UI_DBAlertBuyTime>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
			ui.mAlertType = type;
			ui.mYesCallback = yesCallback;
			ui.mNoCallback = noCallback;

			return ui;
		}


		static string PrefabPath
		{
			get { return "UI/Defense/AlertBuyTime"; }
		}
	}
}
