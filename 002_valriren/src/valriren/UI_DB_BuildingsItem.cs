/*
 * One cell of the defense building list, plus the DefenseUnitData it binds. BindData fills in the
 * name, icon, build time and count against the limit, and greys the cell with a tip once nothing
 * more can be built. The info button opens a detail panel through a scale tween, and the static
 * OnItemSelected event closes every other open panel so that only one stays open. Original colors
 * are captured in Awake so that enabling can restore them.
 */
using System;
using System.Collections.Generic;
using valriren.UI.Framework;
using UnityEngine;

namespace valriren
{
	public class UI_DB_BuildingsItem : UIWrapItem
	{
		//----------------------------------------------------------
		//--------------------------event
		//----------------------------------------------------------
		public UIButton m_buildButton;
		public UIButton m_infoButton;
		public UILabel m_nameLabel;
		public UISprite m_iconSprite;
		
		public UISprite m_cost1Sprite;
		public UILabel m_cost1Label;
		public UISprite m_cost2Sprite;
		public UILabel m_cost2Label;
		
		public UILabel m_countLabel;
		public UILabel m_timeLabel;
		public GameObject m_timeCountGO;
		public UITweener[] m_tweeeners;
		
		[Header("------------detail-----------")]
		public UIPanel m_detailPanel;
		public UITweener m_detailTweeener;
		public UILabel m_tipLabel;
		public UILabel m_contentLabel;
		public UI_DB_CostRes m_costRes;
				
		public UILabel m_disableTiplabel;
			
		public UISprite[] m_whiteSprites;
		List<UISprite> mSprites;

		UILabel[] mLabels;
		Dictionary<UIWidget, Color> mColors;
		
		UIPanel mScrollPanel;
		UIWrapList mOwnerList;
		
		public static Action<UI_DB_BuildingsItem> OnItemSelected = (a) => { };

		//只有一个按钮可以按下于同一时间
		
		//--------------------------------------------------------
		//--------------------data
		//--------------------------------------------------------
		
		DefenseUnitData mData;
		int mIndex;
		
		//uibuildingitem已经创建完了所有orz，所以不能存全局变量，否则第一波播放的动画持续到第二波
		public static bool Animating = false;
		
		void Awake()
		{
			EventDelegate.Add(m_buildButton.onClick, OnBuild);
			EventDelegate.Add(m_infoButton.onClick, OnShowInfo);
			EventDelegate.Add(m_detailTweeener.onFinished, OnDetailTweenerEnd); 
			
			// The detail panel starts at zero scale; a scale x below 0.5 is how the code tells
			// that the panel is closed.
			m_detailTweeener.transform.localScale = Vector3.zero;
			
			// Holds the original colors of every child label and of every child sprite except one
			// on the info button's object, captured once here.
			mColors = new Dictionary<UIWidget, Color>();
			
			UILabel item;
			mLabels = GetComponentsInChildren<UILabel>();
			for(int i=0, j=mLabels.Length; i<j; i++)
			{
				item = mLabels[i];
				mColors.Add(item, item.color);
			}
			
			UISprite[] sprites = GetComponentsInChildren<UISprite>();
			mSprites = new List<UISprite>();

			for (int i = 0, j = sprites.Length; i < j; i++)
			{
				UISprite s = sprites[i];
				if ( s.gameObject != m_infoButton.gameObject)
				{
					mColors.Add(s,s.color);

					// White sprites are kept apart because disabling greys them, while the other
					// sprites turn black.
					if (!isWhiteSprite(s))
						mSprites.Add(s);
				}
			}
			
			OnItemSelected += HandleOnItemSelected;
		}

		bool isWhiteSprite(UISprite sprite)
		{
			for (int i = 0, j = m_whiteSprites.Length; i < j; i++)
			{
				if ( m_whiteSprites[i] == sprite)
					return true;
			}

			return false;
		}
		
		void Start()
		{
			UIScrollView sv = GetComponentInParent<UIScrollView>();
			if ( sv )
			{
				mScrollPanel = sv.GetComponent<UIPanel>();
			}
			
			if (mScrollPanel)
			{
				// Draws the detail panel one depth above the scroll panel so it covers
				// neighbouring cells.
				m_detailPanel.depth = mScrollPanel.depth + 1;
			}
		}
		
		void OnDisable()
		{
			m_detailTweeener.PlayReverse();
		}
		
		void OnDestroy()
		{
			EventDelegate.Remove(m_buildButton.onClick, OnBuild);
			EventDelegate.Remove(m_infoButton.onClick, OnShowInfo);
			EventDelegate.Remove(m_detailTweeener.onFinished, OnDetailTweenerEnd);
			OnItemSelected -= HandleOnItemSelected;

			if (mOwnerList != null)
			{
				mOwnerList.OnListMoved -= HideInfo;
			}
		}

		void SetItemEnabled(bool bEnabled, string tip = null)
		{
			if (bEnabled)
			{
				// Enabling restores the colors captured in Awake and shows the costs again.
				for (int i = 0, j = mLabels.Length; i < j; i++)
				{
					UILabel label = mLabels[i];
					label.color = mColors[label];
				}
				
				for(int i = 0, j = mSprites.Count; i < j; i++)
				{
					UISprite s = mSprites[i];
					s.color = mColors[s];
				}

				for (int i = 0, j = m_whiteSprites.Length; i < j; i++)
				{
					UISprite sprite = m_whiteSprites[i];
					sprite.color = mColors[sprite];
				}

				if (mData != null)
				{
					m_costRes.SetCosts(mData.cost);
				}
			}
			else
			{
				for (int i = 0, j = mLabels.Length; i < j; i++)
				{
					UILabel label = mLabels[i];
					label.color = Color.gray;
				}

				for (int i = 0, j = m_whiteSprites.Length; i < j; i++)
				{
					UISprite sprite = m_whiteSprites[i];
					sprite.color = Color.gray;
				}

				for (int i = 0, j = mSprites.Count; i < j; i++)
				{
					UISprite s = mSprites[i];
					s.color = Color.black;
				}
				
				if (mData != null)
				{
					m_costRes.Hide();
				}
												
				m_disableTiplabel.text = tip;
			}
			
			// Both states update these: the time row and build button are active only when
			// enabled, and the tip is shown only when disabled.
			m_timeCountGO.SetActive(bEnabled);
			m_buildButton.enabled = bEnabled;
			m_disableTiplabel.gameObject.SetActive(!bEnabled);
		}

		void OnBuild()
		{
			UI_Defense.Instance.ToBuild(mData);
		}

		void OnShowInfo()
		{
			if ( m_detailTweeener.transform.localScale.x < 0.5f)
			{
				// Opening tells the other cells to close their panels, then replays the tween from
				// its start.
				OnItemSelected(this);
				m_detailPanel.gameObject.SetActive(true);
				m_detailTweeener.ResetToBeginning();
				m_detailTweeener.tweenFactor = 0;
				m_detailTweeener.PlayForward();
			}
			else
			{
				m_detailTweeener.PlayReverse();
			}
		}
		
		void HideInfo()
		{
			m_detailTweeener.PlayReverse();
		}
		
		void HandleOnItemSelected(UI_DB_BuildingsItem item)
		{
			if (item != this)
				HideInfo();
		}
		
		void OnDetailTweenerEnd()
		{
			// Only a reverse that ended at a small scale deactivates the panel.
			if (m_detailTweeener.transform.localScale.x < 0.5f)
			{
				m_detailPanel.gameObject.SetActive(false);
			}
		}
		
		void UpdateUI()
		{
			if (mData == null)
			{
				return;
			}
			
			// Animating is static and shared by all cells; while it is true, each bind restarts
			// this cell's entry tweens.
			if ( Animating )
			{
				for (int i = 0, j = m_tweeeners.Length; i < j; i++)
				{
					UITweener tweener = m_tweeeners[i];
					// Each cell waits 0.1 s per index, so index 3 starts after 0.3 s.
					tweener.delay = 0.1f * mIndex;
					tweener.ResetToBeginning();
					tweener.PlayForward();	
				}
			}
			
			m_nameLabel.text = UtilLocalization.GetDisplayName(mData.id);
			m_iconSprite.spriteName = UtilUI.BuildingIcon(mData.id);
			
			
			m_timeLabel.text = UtilTime.CostTimeString(mData.time);
			
			int count = mData.count;
			int limit = DefenseManager.Instance.GetLimit(mData.id);
			// Below the limit the cell is usable and shows a count such as 2/5; the count label is
			// left as it was when the cell is disabled.
			if (count < limit)
			{
				SetItemEnabled(true);
				m_countLabel.text = count + "/" + limit;
			}
			else if ( count == 0)
			{
				// Here the count is 0 and not below the limit, so nothing may be built yet; a
				// level of 0 gets the fixed message, and any other level gets the upgrade notice
				// with that level.
				int level = DefenseManager.Instance.GetLevelForUnlock(mData.id);
				
				if (level == 0)
					SetItemEnabled(false, "Building's quantity limit always 0.");
				else
					SetItemEnabled(false, string.Format(UtilLocalization.GetDisplayName("UpgradeNotice"), level));
			}
			else
			{
				SetItemEnabled(false, UtilLocalization.GetDisplayName("LimitNotice"));
			}
			
			m_contentLabel.text = UtilLocalization.GetDisplayDesc(mData.id);
		}
		
		public void BindData(DefenseUnitData data, int index, UIWrapList list)
		{
			mData = data;
			mIndex = index;
			// Closing first keeps a recycled cell from showing the previous unit's details.
			HideInfo();
			UpdateUI();
			
			// Subscribes only to the first owner list, once per cell; OnDestroy unsubscribes.
			if (mOwnerList == null)
			{
				mOwnerList = list;
				mOwnerList.OnListMoved += HideInfo;
			}
		}


		public UIButton Button
		{
			get
			{
				return m_buildButton;
			}
		}

        public UnitIDEnum BuildingId
        {
            get
            {
                if (mData == null)
                    return UnitIDEnum.None;

                return mData.id;
            }
        }

		public static GameObject Prefab
		{
			get
			{
				return UtilGO.LoadPrefab(SiegeConfig.UIPrefab_DefenseBuildingItem) as GameObject;
			}
		}
		
		/// <summary>
		/// Cell size the list uses for layout: 320 by 420.
		/// </summary>
		public static int Width
		{
			get
			{
				return 320;
			}
		}
		
		public static int Height
		{
			get
			{
				return 420;
			}
		}
	}
	
	
	public class DefenseUnitData
	{
		public UnitIDEnum id;
		public int count; 
		public int[] cost;
		public int time;
		public DefenseBuildingType type;
		public bool isBuildable;       // 是否达到 解锁
		
		/// <summary>
		/// True once the built count reaches the manager's limit; the list moves such units to its
		/// end.
		/// </summary>
		public bool IsCountLimit
		{
			get
			{
				int count = this.count;
				int limit = DefenseManager.Instance.GetLimit(id);
				
				return count >= limit;
			}
		}
	}
}
