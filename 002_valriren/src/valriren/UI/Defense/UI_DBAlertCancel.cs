/*
 * Asks the player to confirm cancelling a defense building's current build or upgrade. Yes cancels
 * the work through the defense UI's progress view and closes. No only closes. SetUIValues picks
 * the title and text from the unit's state. If the unit has no BuildingData entry, or is in any
 * other state, the prefab's text stays as it is.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.UI.Defense
{
	public class UI_DBAlertCancel : UI_DBAlert
	{
		public UILabel m_textLabel;
		public UIButton m_yesButton;
		public UIButton m_noButton;

		protected override void OnAwake()
		{
			base.OnAwake();
			EventDelegate.Add(m_yesButton.onClick, OnYesButton);
			EventDelegate.Add(m_noButton.onClick, OnNoButton);
		}

		protected override void Terminate()
		{
			EventDelegate.Remove(m_yesButton.onClick, OnYesButton);
			EventDelegate.Remove(m_noButton.onClick, OnNoButton);
			base.Terminate();
		}

		private void OnYesButton()
		{
			mDefenseUI.m_progress.Cancel();
			Close();
		}

		private void OnNoButton()
		{
			Close();
		}

		protected override void SetUIValues()
		{
			// The unit's current state, not any argument, decides between the build text and the
			// upgrade text.
			if( mUnit.cacheData.state == DefenseBuildingState.Building )
			{
				BuildingData data = BuildingData.Get(mUnit.unitID);
				if( data != null )
				{
					// 建造
					this.Title = UtilLocalization.GetDisplayName("CancelBuild");
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("CancelBuild_desc"),
					                                 UtilLocalization.GetDisplayName(mUnit.unitID));
				}
			}
			else if( mUnit.cacheData.state == DefenseBuildingState.Upgrading )
			{
				BuildingData data = BuildingData.Get(mUnit.unitID);
				if( data != null )
				{
					// 升级
					this.Title = UtilLocalization.GetDisplayName("CancelUpgrade");
					m_textLabel.text = string.Format(UtilLocalization.GetDisplayName("CancelUpgrade_desc"),
					                                 UtilLocalization.GetDisplayName(mUnit.unitID));
				}
			}
		}

		/// <summary>
		/// Creates the dialog under the defense UI root and assigns the unit that SetUIValues
		/// reads.
		/// </summary>
		static public void Show(BaseUnit b)
		{
			UI_DBAlertCancel ui = UtilUI.AddChild<UI_DBAlertCancel>(UI_Defense.Instance.transform, PrefabPath);
			ui.mUnit = b;
		}

		static string PrefabPath
		{
			get{ return "UI/Defense/AlertCancelWork"; }
		}
	}
}
