/*
 * A purchase dialog that lists resources to buy with diamonds and hands the total diamond cost to
 * a confirm callback. A static Show creates the window from its prefab and stores the content,
 * items, time and callbacks. SetUIValues later builds one icon cell per item, lays the cells on a
 * grid and sums the cost. The diamond button either checks the player's diamonds first (charge
 * mode) or calls the confirm callback directly. The cancel callback fires from OnClose unless a
 * confirm path cleared it first, so closing without buying reports a cancel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren.UI
{
	/// <summary>
	/// 购买资源的弹出框
	/// </summary>
	public class UI_AlertBuy : Framework.External.UICustomAlert
	{
		private const float mItemX = 100.0f;
		private const float mItemWidth = 240.0f;
		private const float mItemHeight = 60.0f;
		private const string mItemPrefab = "UI/Defense/BuyResItem";

		public UIButton m_diamondButton;
		public UILabel m_diamondLabel;
		public UILabel m_contentLabel;

		//回调函数-确认
		private Action<int> mYesCallback;
		//回调函数-取消
		private Action mNoCallback;
		private List<BuyResourceItem> mItems;
		private int mTime;
		private string mContent;
		private int mCost;
		private List<Transform> mRes;
		private bool mCharge = true;

		protected override void OnAwake()
		{
			base.OnAwake();
			EventDelegate.Add(m_diamondButton.onClick, OnDiamondButton);
		}

		protected override void Terminate()
		{
			EventDelegate.Remove(m_diamondButton.onClick, OnDiamondButton);
			mYesCallback = null;
			mNoCallback = null;
			mRes = null;
			mItems = null;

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
			Title = UtilLocalization.GetDisplayName("Buy");
			m_contentLabel.text = mContent;
			// The cost is reset to the time cost here, and AddRes then adds each item's resource
			// cost on top. This line must therefore come before the item loop.
			mCost = UtilDiamond.CostOfTime(mTime);
			if (null != mItems && mItems.Count > 0)
			{
				mRes = new List<Transform>();
				//添加内容
				for (int i = 0, count = mItems.Count; i < count; i++)
				{
					AddRes(mItems[i]);
				}

				// Up to three cells sit in one row, four form a 2 by 2 block, and five or more
				// fill rows of three; with five cells gx is 3 and gy is CeilToInt(5/3) = 2.
				int gx = mRes.Count;
				int gy = 1;
				if (mRes.Count == 4)
				{
					gx = 2;
					gy = 2;
				}
				else if (mRes.Count > 4)
				{//一行最多显示3个
					gx = 3;
					gy = Mathf.CeilToInt((float)mRes.Count / gx);
				}

				//摆放
				float ix = -gx * mItemWidth * 0.5f + mItemX;
				// The starting x centres the row and shifts it by mItemX. For three columns it is
				// -3*240*0.5+100 = -260, giving x positions of -260, -20 and 220, with each
				// further row 60 lower.
				for (int j = 0; j < gy; j++)
				{
					for (int i = 0; i < gx; i++)
					{
						int index = j * gx + i;
						// The last row may be only partly filled, so indices past the cell count
						// are skipped.
						if (index < mRes.Count)
						{
							mRes[index].localPosition = new Vector3(ix + mItemWidth * i, -mItemHeight * j, 0.0f);
						}
					}
				}

			}
			m_diamondLabel.text = mCost.ToString();
		}

		//添加一个资源项
		private void AddRes(BuyResourceItem item)
		{
			// Null items and items with a count of zero or less produce no cell and add no cost,
			// so mRes can hold fewer entries than mItems.
			if(null == item)
			{
				return;
			}
			if (item.count <= 0)
			{
				return;
			}
			GameObject cell = UtilUI.AddChild(transform, mItemPrefab, false);
			
			UISprite icon = cell.GetComponent<UISprite>();
			UILabel countLabel = cell.GetComponentInChildren<UILabel>();
			
			icon.spriteName = "res_" + item.type;
			countLabel.text = item.count.ToString();
			
			mRes.Add(cell.transform);
			
			mCost += UtilDiamond.CostOfRes(item.type, item.count);
		}

		//花钞票购买
		private void OnDiamondButton()
		{
			if (mCharge)
			{
				OnCharge();
				return;
			}

			// Clearing the cancel callback before Close stops OnClose from also reporting a cancel
			// after a confirm.
			mNoCallback = null;
			if (null != mYesCallback)
			{
				mYesCallback(mCost);
			}

			Close();
		}

		/// <summary>
		/// 消费
		/// </summary>
		private void OnCharge()
		{
			//检查钞票是否足够
			if (GameMgr.Data.userAsset.diamond < mCost)
			{
				// When diamonds fall short, the lack notice is shown and the dialog closes with
				// the cancel callback still set, so the cancel fires.
				UtilDiamond.ShowLack();
				Close();
				return;
			}

			mNoCallback = null;
			if (null != mYesCallback)
			{
				mYesCallback(mCost);
			}

			Close();
		}

		public static void Show(string content, List<BuyResourceItem> items, Action<int> yesCallback)
		{
			Show(content, items, 0, yesCallback, null);
		}

		public static void Show(string content, List<BuyResourceItem> items, Action<int> yesCallback, Action noCallback)
		{
			Show(content, items, 0, yesCallback, noCallback);
		}

        public static void Show(string content, float time, Action<int> yesCallback,Action noCallback)
        {
            Show(content, null, 0, yesCallback, noCallback);
        }

		/// <summary>
		/// The window is created first and its fields are set afterwards; SetUIValues reads
		/// mContent, mTime and mItems. Passing bCharge as false skips the diamond balance check.
		/// </summary>
		public static void Show(string content, List<BuyResourceItem> items, int time, Action<int> yesCallback, Action noCallback, bool bCharge = true)
		{
			UI_AlertBuy win = UtilUI.AddChild<UI_AlertBuy>(PrefabPath, false);
			win.mCharge = bCharge;
			win.mYesCallback = yesCallback;
			win.mNoCallback = noCallback;
			win.mContent = content;
			win.mTime = time;
            win.mItems = items;
		}

		public static void ShowNotCharge(string content, List<BuyResourceItem> items, Action<int> yesCallback)
		{
			Show(content, items, 0, yesCallback, null, false);
		}

        private static string PrefabPath
        {
            get
            {
                return "UI/Defense/AlertBuy";
            }
        }
	}

	public class BuyResourceItem
	{
		public ResourceType type;
		public int count;
		public BuyResourceItem(ResourceType type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}
}
