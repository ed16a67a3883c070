/*
 * One selectable unit type in the team config grid. Init loads its name, icon, population size,
 * cost and unlock state, and the lock and selection setters repaint the cell by tinting a fixed
 * list of widgets. Tapping create sends a creation request for the team config's current leader,
 * first asking to replace the team's existing unit type when it differs. The info button swaps the
 * team config for the unit detail view. Restoring colors relies on m_widgets, the enabled color
 * list and m_DisabledColors sharing the index order set up in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren.UI.Framework;
namespace valriren
{
	public class UI_UnitCell : UICell
	{
		
		public UnitIDEnum	m_unitID;
		public int			m_unitLv;
      	
		private bool 		_isLock;
		private bool		_isSelected;
		
		private int			m_size;
		private int			m_cost;
		
		public UISprite		infoBtnIcon;
		public UISprite		unitIcon;
		public UISprite		bg;
		public UISprite		bgStripe;
		public UILabel		lvLabel;
		public UILabel		sizeLabel;
		public UISprite		sizeIcon;
		public UILabel		costLabel;
		public UISprite		costIcon;
		public UILabel		nameLabel;
		public UILabel		lockTips;
		public UIButton		createUnitBtn;
		public override UIButton CellButton
		{
			get { return createUnitBtn; }
		}
		/// <summary>
		/// The order set in Awake fixes the indices used by ShowHighlight (2 = bg, 3 = bgStripe)
		/// and by both color tables.
		/// </summary>
		private List<UIWidget> m_widgets = new List<UIWidget>();

        private void Awake()
        {
            m_widgets.Add(infoBtnIcon);
            m_widgets.Add(unitIcon);
            m_widgets.Add(bg);
            m_widgets.Add(bgStripe);
            m_widgets.Add(sizeIcon);
            m_widgets.Add(costIcon);
            m_widgets.Add(nameLabel);
            m_widgets.Add(lvLabel);
            m_widgets.Add(sizeLabel);
            m_widgets.Add(costLabel);
            m_widgets.Add(lockTips);
            foreach (var i in m_widgets)
            {
                // Starting colors from the prefab, stored by widget index as the enabled look.
                m_EnabledColors.Add(i.color);
            }
		}
		
		private static List<Color> m_EnabledColors = new List<Color>();

        /// <summary>
        /// One entry per m_widgets slot in the same order; the clear entries hide the cost and
        /// level on locked cells.
        /// </summary>
        private static readonly Color[] m_DisabledColors = 
        {
	    	Color.black,					//		infoBtnIcon;
			Color.black,					//		unitIcon;
			Color.Lerp(Color.black, Color.white, 0.2f),					//		bg;
			Color.Lerp(Color.black, Color.white, 0.4f),					//		bgStripe;
			Color.black,					//		sizeIcon;
			Color.clear,					//		costIcon;
			Color.grey,						//		nameLabel;
			Color.clear,					//		lvLabel;
			Color.grey,						//		sizeLabel;
			Color.clear,					//		costLabel;
			Color.white,					//		lockTips;
		};
		
		public void Init(UnitIDEnum unitID, int lv = -1, bool isSelected = false)
		{
			m_unitID  = unitID;
			nameLabel.text = UtilLocalization.GetDisplayName(m_unitID);
			unitIcon.spriteName = m_unitID.ToString();
			
			m_unitLv = lv;
			
			UnitData unitConfig = UnitData.Get(m_unitID);
			// Size and cost are only overwritten when a config is found, so a reused cell
			// otherwise keeps its previous values.
			UnitLevelData unitLvConfig = UnitLevelData.Get(m_unitID, lv);
            if (unitConfig != null)
			{
				m_size = unitConfig.Population;
				sizeLabel.text = m_size.ToString();
			}
			if(unitLvConfig != null)
			{
				m_cost = UtilConfig.Cost(unitLvConfig);
				costLabel.text = m_cost.ToString();
			}
			
			// m_unitLv is set above because the lock setter writes the level label immediately.
			m_isLock = !GameMgr.Data.unitData.GetUnitActive(m_unitID);
			// Locked cells keep their disabled tint because selection, and its highlight, is
			// applied only when unlocked.
			if(!m_isLock)
			    m_isSelected = isSelected;

            UIEventListener.Get(gameObject).onDrag = OnStartDrag;
		}
		
		public void OnInfoBtn()
		{
            UniLog.Log("OnInfoBtn ()");
			if(!m_isLock)
			{
                Dictionary<UnitIDEnum, UnitLevelUpInfo> allUnitList = BarracksCtrller.Instance.m_data.m_units;
                // Gives the detail view a way back to this team config panel.
                BarracksCtrller.Instance.m_ui_unitDetail.m_backShow = BarracksCtrller.Instance.m_ui_teamConfig.Show;
                
				BarracksCtrller.Instance.m_ui_teamConfig.Show(false);
                
                BarracksCtrller.Instance.m_ui_unitDetail.Show(true, UI_UnitType.Unit, allUnitList[m_unitID]);
            }
		}
		
		public void OnCreateUnit()
		{
            UniLog.Log("OnCreateUnit ()");
			List<UnitIDEnum> unitsList = new List<UnitIDEnum>(BarracksCtrller.Instance.m_ui_teamConfig.m_leaderForce.UnitsIfFinishedCreating.Keys);
			if(m_isLock)
			{
                UniLog.LogWarning(m_unitID+" - locked");
			}
			else if(unitsList.Count > 0)
			{
                // Same type as the team already holds: create more unless the team is full.
                if (unitsList[0] == m_unitID)
				{
					// Integer capacity check: for example, max population 20 and size 4 allow 5
					// units, so when the maker already counts 5 no request is sent.
					if(BarracksCtrller.Instance.m_ui_teamConfig.m_leaderForce.MaxPopulation/m_size == BarracksCtrller.Instance.m_ui_teamConfig.m_unitMaker.totalUnitsCount)
					{
                        UniLog.LogWarning("exist unit type == creating unit type");
					}
					else
						CreateUnit();
				}else{
					// A different type needs confirmation, because accepting cancels or kills the
					// current type before creating this one.
					UIAlert.ShowTip(UtilLocalization.GetDisplayName("Q_KillAndCreateUnits"), 
                    string.Format(UtilLocalization.GetDisplayDesc("Q_KillAndCreateUnits"), UtilLocalization.GetDisplayName(unitsList[0].ToString()), UtilLocalization.GetDisplayName(m_unitID.ToString())),
                        KillAndCreateUnits, null, AlertStyle.Normal);
				}
			}
			else
			{
				CreateUnit();
			}
		}
		
		private void KillAndCreateUnits()
		{
			// Cancels queued units or kills existing ones of the current type, then requests the
			// new type.
			BarracksCtrller.Instance.m_ui_teamConfig.m_unitMaker.OnXBtn();
			CreateUnit();
		}
		
		public void CreateUnitByDiamond(int diamond)
		{
			CreateUnit(true);
		}
		
		private void CreateUnit(bool useDiamond = false)
		{
			if(!m_isLock)
			{
				BarracksCtrller.Instance.m_ui_teamConfig.m_lastPressedUnitCell = this;
				
                BarracksCtrller.Instance.m_callBack.LeaderCreateUnitReq(BarracksCtrller.Instance.m_ui_teamConfig.GetLeader(), m_unitID, useDiamond);
			}
		}
		
		private void OnStartDrag(GameObject go, Vector2 delta)
		{
		}
		
		private bool m_isSelected
		{
			get{ return _isSelected;}
			set{ 
				_isSelected = value;
				ShowHighlight(_isSelected);
			}
		}
		
		private void ShowHighlight(bool isHighlight)
		{
			for(int i = 0; i < m_widgets.Count; i++)
            {
				if(i == 2 && isHighlight == true){
					// bg and bgStripe take a cyan tint when selected; all other widgets return to
					// their enabled colors.
					m_widgets[i].color = Color.Lerp(Color.black, Color.cyan, 0.8f);
				}else if(i == 3 && isHighlight == true){
					m_widgets[i].color = Color.cyan;
				}else{
            		m_widgets[i].color = m_EnabledColors[i];
				}
			}
		}

		private bool m_isLock
		{
			get{ return _isLock;}
			set{ 
				_isLock = value;
				ShowLock(_isLock);
			}
		}
		
		private void ShowLock(bool isLock)
		{
			if(isLock)
			{
				lockTips.text = string.Format(UtilLocalization.GetDisplayName("UnlockTips3"), UtilLocalization.GetDisplayName(UnlockManager.GetUnlockLv(m_unitID)));
				for (int i = 0; i < m_widgets.Count; i++)
	            {
	                m_widgets[i].color = m_DisabledColors[i];
	            }
				
			}else{
				lvLabel.text = UtilLocalization.GetDisplayName("Level")+" "+m_unitLv;
				for (int i = 0; i < m_widgets.Count; i++)
	            {
	                m_widgets[i].color = m_EnabledColors[i];
	            }
			}
		}
	}
}
