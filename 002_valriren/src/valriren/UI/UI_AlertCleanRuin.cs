/*
 * A confirmation dialog for clearing a ruin that shows the resource cost and any command-center
 * level notice. Show stores the ruin id, the cost condition and the callbacks. SetUIValues fills
 * the labels and either shows the confirm button or replaces it with the level tip. On confirm, a
 * resource shortfall hands off to UI_AlertBuy with the same callbacks; otherwise the confirm
 * callback receives 0 diamonds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren.UI
{
	/// <summary>
	/// 遗迹清理弹出框
	/// </summary>
	public class UI_AlertCleanRuin : Framework.External.UICustomAlert
	{
		public UIButton m_confirmButton;
		public UILabel m_costLabel;
		public UILabel m_contentLabel;
		public UI_DB_CostResItem m_costItem;
        public UILabel m_tipLabel;
        public GameObject m_TipGO;
        public GameObject m_buttonGO;
		
		//回调函数-确认
		private Action<int> mYesCallback;
		//回调函数-取消
		private Action mNoCallback;
		private RuinCleanCondition mCond;
        private RuinIDEnum m_id;

		protected override void OnAwake()
		{
			base.OnAwake();
			EventDelegate.Add(m_confirmButton.onClick, OnConfirmButton);
		}
		
		protected override void Terminate()
		{
			EventDelegate.Remove(m_confirmButton.onClick, OnConfirmButton);
			mYesCallback = null;
			mNoCallback = null;
			
			base.Terminate();
		}

		protected override void OnClose()
		{
			if (null != mNoCallback)
			{
				mNoCallback();
			}
			mYesCallback = null;
			mNoCallback = null;
		}

		protected override void SetUIValues()
		{
            Title = UtilLocalization.GetDisplayName("CleanRuin");
            m_contentLabel.text = string.Format(UtilLocalization.GetDisplayDesc("CleanRuin"), UtilLocalization.GetDisplayName(m_id.ToString()));
            // The cost cell gets the resource icon, the required amount and the player's current
            // amount of that resource.
            m_costItem.Show(SiegeConfig.ResourcesInfo[mCond.type].icon, mCond.cost, GameMgr.Data.userAsset.GetResource(mCond.type));
            m_costLabel.text = mCond.cost.ToString();

            string tipString = CheckLevelLimit();
            // A null or empty tip means no level limit, so the confirm button is shown. Any tip
            // hides the button, so the clean cannot be confirmed from this dialog.
            if (string.IsNullOrEmpty(tipString))
            {
                m_TipGO.SetActive(false);
                m_buttonGO.SetActive(true);
            }
            else
            {
                m_tipLabel.text = tipString;
                m_TipGO.SetActive(true);
                m_buttonGO.SetActive(false);
            }
		}

		private void OnConfirmButton()
		{
			// The gap is the cost minus what the player holds. With a cost of 500 and 320 held,
			// the gap is 180 and a buy dialog for 180 of that resource opens.
			int gap = mCond.cost - GameMgr.Data.userAsset.GetResource(mCond.type);
			if (gap > 0)
			{
				string content = UtilLocalization.GetDisplayName("CleanRuinTips");
				//如果数量不够则转到UI_AlertBuy
				
				List<BuyResourceItem> items = new List<BuyResourceItem>();
				items.Add(new BuyResourceItem(mCond.type, gap));
				
				// Both callbacks pass to the buy dialog, and mNoCallback is cleared before Close.
				// Closing this dialog then reports no cancel; the buy dialog decides the outcome
				// instead.
				UI_AlertBuy.Show(content, items, mYesCallback, mNoCallback);
				mNoCallback = null;
				Close();
			}
			else
			{
				// No shortfall means no diamonds are spent, so the confirm callback receives 0.
				OnCleanYes(0);
			}
		}
		
		private void OnCleanYes(int diamond)
		{
			mNoCallback = null;
			if (null != mYesCallback)
			{
				mYesCallback(diamond);
			}
			
			Close();
		}
		
		private void OnCleanNo()
		{
			if (null != mNoCallback)
			{
				mNoCallback();
			}
		}

        private string CheckLevelLimit()
        {
            if (DefenseManager.Instance.CheckCommandCenterLevelLimit(mCond.level))
            {
                // When the command-center check reports true, the required level is put into the
                // localized message; otherwise null signals no limit.
                return string.Format(UtilLocalization.GetDisplayName("CmdCenterLevelLimited"), mCond.level);
            }
            return null;
        }

        public static void Show(RuinIDEnum id, RuinCleanCondition cond, Action<int> yesCallback, Action noCallback)
        {
            UI_AlertCleanRuin win = UtilUI.AddChild<UI_AlertCleanRuin>(PrefabPath, false);
            win.m_id = id;
			win.mYesCallback = yesCallback;
			win.mNoCallback = noCallback;
			win.mCond = cond;
		}

        private static string PrefabPath
        {
            get
            {
                return "UI/Defense/AlertCleanRuin";
            }
        }
	}

	/// <summary>
	/// 清理遗迹的条件
	/// </summary>
	public struct RuinCleanCondition
	{
		public ResourceType type;
		public int cost;
        /// <summary>
        /// The command-center level passed to the limit check and shown in the tip.
        /// </summary>
        public int level;
		
		public RuinCleanCondition(ResourceType type, int cost, int level)
		{
			this.type = type;
			this.cost = cost;
            this.level = level;
		}
	}
}
