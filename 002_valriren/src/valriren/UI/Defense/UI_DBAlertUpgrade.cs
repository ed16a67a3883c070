/*
 * Upgrade dialog for a defense building. It shows the next-level title, an info panel attached as
 * mInfo, the diamond price of an immediate upgrade, and the resource and time costs. When a level
 * limit applies, a tip replaces the upgrade controls. The diamond button hands off to
 * UI_DBAlertBuyTime in DirectUpgrade mode. The upgrade button starts the upgrade through a
 * resource-cost dialog. If another building is in progress, it first opens the busy purchase, with
 * StartUpgrade as the yes callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgrade : UI_DBAlertBuilding
	{
		public UIButton m_diamondButton;
		public UILabel m_diamondLabel;
		public UIButton m_upgradeButton;
		public UI_CostRes m_costRes;
		public UILabel m_timeLabel;
		public UILabel m_tipLabel;
		public UILabel m_tipMsgLabel;
		public GameObject m_UpgrageGO;
		public GameObject m_TipGO;

		/// <summary>
		/// Attached by Show from the caller's prefab. SetUIValues and CheckLevelLimit both call
		/// into it, so it must be set before they run.
		/// </summary>
		UI_DBAlertUpgradeInfo mInfo;

		protected override void OnAwake()
		{
			base.OnAwake();
			EventDelegate.Add(m_diamondButton.onClick, OnDiamondButton);
			EventDelegate.Add(m_upgradeButton.onClick, OnUpgradeButton);
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void SetUIValues()
		{
			base.SetUIValues();

			this.Title = string.Format(UtilLocalization.GetDisplayName("UpgradeTitle"), mUnit.level+1);
			// 属性
			mInfo.SetUIValues(mUnit);
			m_diamondLabel.text = UtilDiamond.CostOfBuildingDirectlyUpgrade(mUnit.UpgradeCost, mUnit.UpgradeTime).ToString();
			// Resource costs, then the upgrade time as the last entry. UpgradeCost {100, 200} with
			// time 60 gives {100, 200, 60}.
			int[] costs = new int[mUnit.UpgradeCost.Length+1];
			mUnit.UpgradeCost.CopyTo(costs, 0);
			costs[mUnit.UpgradeCost.Length] = mUnit.UpgradeTime;
			m_costRes.Show(true, costs);
			// A null or empty tip means no limit, so the upgrade controls are shown.
			string tip = mInfo.CheckUpgradeLimit(mUnit.unitID, mUnit.UpgradeLimitBuildingLevel);
			if(string.IsNullOrEmpty(tip)==true)
			{
				m_TipGO.SetActive(false);
				m_UpgrageGO.SetActive(true);
			}
			else
			{
				m_tipLabel.text = UtilLocalization.GetDisplayName("TipNew");
				m_tipMsgLabel.text = tip;
				m_TipGO.SetActive(true);
				m_UpgrageGO.SetActive(false);
			}
		}

		protected override void Terminate()
		{
			EventDelegate.Remove(m_diamondButton.onClick, OnDiamondButton);
			EventDelegate.Remove(m_upgradeButton.onClick, OnUpgradeButton);
			base.Terminate();
		}

		private void OnDiamondButton()
		{
			if( CheckLevelLimit() ) { return; }

			UI_DBAlertBuyTime.Show(mUnit, UIDBPropsAlertType.DirectUpgrade);
			Close();
		}

		private void OnUpgradeButton()
		{
			if( CheckLevelLimit() ) { return; }
			if( mUnit ) // when level is limit, this ptr is null
			{
				// A zero-time upgrade skips the busy check, because it does not need the progress
				// slot.
				if( mUnit.UpgradeTime <= 0 )
				{
					StartUpgradeWithCheck(mUnit);
				}
				else if( DefenseManager.Instance.isProgressing )
				{
					// buy need time by diamond and need res! this is important!
					UI_DBAlertBuyTime.Show(mUnit, UIDBPropsAlertType.BusyToUpgrade, StartUpgrade, null);
				}
				else
				{
					StartUpgradeWithCheck(mUnit);
				}
			}
			Close();
		}

		/// <summary>
		/// Returns true, after closing, when the unit is at maximum level or mInfo reports a
		/// prerequisite limit. Callers then stop. mInfo shows its own tip for the second case.
		/// </summary>
		private bool CheckLevelLimit()
		{
			if(mUnit.IsLevelLimit)
			{
				UIAlert.ShowTip("不能升级", "已经达到最高级别", AlertStyle.Normal);
				Close();
				return true;
			}
			if( mInfo.CheckLevelLimit(mUnit.unitID, mUnit.UpgradeLimitBuildingLevel) )
			{
				Close();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens the resource-cost dialog with Upgrade as its callback, which receives the diamond
		/// amount to spend.
		/// </summary>
		private void StartUpgradeWithCheck(BaseUnit b)
		{
			UI_DB_CostRes.Show(b, b.nextLevel,
			                   string.Format(UtilLocalization.GetDisplayDesc("BuyUpgrade"),
			              UtilLocalization.GetDisplayName(b.unitID)), Upgrade);
		}

		/// <summary>
		/// Yes callback of the busy purchase. It spends the diamonds PreCost stored on cacheData,
		/// and it acts on mUnit rather than on b.
		/// </summary>
		private void	StartUpgrade(BaseUnit	b)
		{
			Upgrade(mUnit.cacheData.diamond);
		}

		/// <summary>
		/// Order: collect, spend diamonds, spend the resources in cacheData.cost, start the
		/// upgrade, update the UI, then notify DefenseManager. A non-positive time is raised to 1,
		/// so StartUpgrade always gets at least 1.
		/// </summary>
		private void Upgrade(int diamond)
		{
			DefenseManager.Instance.DoCollectByUpgradeButton(mUnit);
			// cost diamond
			GameMgr.Data.userAsset.CostDiamond(diamond);
			// cost res
			GameMgr.Data.userAsset.CostRes(mUnit.cacheData.cost);
			// start upgrade
			int t = mUnit.UpgradeTime;
			if(t<=0)
			{
				t=1;
			}
			mUnit.StartUpgrade(t);
			// UI
			mDefenseUI.m_progress.Show(mUnit, false);
			mDefenseUI.HideFocus();
		
			UI_TouchOnDefense.Instance.CurrentUnit = null;
			DefenseManager.Instance.UpgradeBuilding(mUnit, false);
		}

		/// <summary>
		/// Creates the dialog, then attaches the info panel as its child from the given prefab
		/// path.
		/// </summary>
		static public void Show(BaseUnit b, string infoPrefabPath)
		{
			UI_DBAlertUpgrade ui = UtilUI.AddChild<UI_DBAlertUpgrade>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
			ui.mInfo = UtilUI.AddChild<UI_DBAlertUpgradeInfo>(ui.transform, infoPrefabPath);
		}

		static string PrefabPath
		{
			get { return "UI/Defense/AlertUpgrade"; }
		}
	}
}
