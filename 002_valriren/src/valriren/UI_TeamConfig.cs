/*
 * Drives the team configuration panel for one leader. Show looks up that leader's military data in
 * the barracks data, then fills the leader info, population bar, current unit maker, diamond
 * finish button and unit grid, in that order. The unit grid reuses existing child cells, creates
 * missing ones from a prefab and destroys extras, marking the cell that matches the displayed unit
 * as selected. OnAssignedUnitChanged repeats most of the refresh for the same leader, and the
 * finish button goes through a confirmation alert that the guide system receives and CloseAlert
 * can dismiss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using valriren.UI.Framework;
using valriren.Guide;
namespace valriren
{
	public class UI_TeamConfig : MonoBehaviour
	{
		/// <summary>
		/// Number of unit types the maker cell shows at once; ShowUnitMaker stops collecting at
		/// this count.
		/// </summary>
		public static readonly int UI_UNITS_NBR = 1;
        public static readonly float[] ADD_PRESSED_TRIGGER_CYCLES = { 1f, 1f,0.5f,0.2f };
        public static readonly float KILL_PRESSED_TRIGGER_CYCLE = 0.2f;

		private TeamLeaderID					m_leader;
		private MilitaryAssignmentData			m_data;
		/// <summary>
		/// Ordered list of displayed unit types; its first entry drives the maker cell and the
		/// selected grid cell.
		/// </summary>
		public	List<UnitIDEnum>				m_unitList = new List<UnitIDEnum>();
		public 	LeaderMilitaryData				m_leaderForce;
		private int								_remainPlaces;
		public int 								m_remainPlaces
		{
			get { return _remainPlaces; }
		}
		
		public UI_UnitCell						m_lastPressedUnitCell;
		private float							m_timer;
		
		public UILabel		m_diamondLabel;
		public UIButton     m_finishBtn;
		public UIButton		m_exitBtn;
		
		public UILabel      m_spaceValue;
		public UIProgressBar m_spaceBar;
		
		
		public UILabel		m_leaderName;
		public UISprite		m_leaderIcon;
        public UISprite     m_leaderRank;
		public UISprite 	m_leaderSkillIcon;
		public UILabel		m_leaderSkillDescLabel;
		
		public Transform	m_unitGrid;
		public	UI_UnitMakerCell 				m_unitMaker;
		
		void Start()
		{
		}
		private UIAlert mAlert;
		
		void OnDestroy(){
			mAlert = null;
		}
        public void Show(bool isShow)
        {
            Show(isShow, TeamLeaderID.Undefine);
        }
		/// <summary>
		/// With Undefine the last stored leader is reused, so the first call that shows the panel
		/// must name a leader.
		/// </summary>
		public void Show(bool isShow, TeamLeaderID leader)
		{
			if(isShow)
			{
				if(leader != TeamLeaderID.Undefine)
					m_leader = leader;
				
				m_data = BarracksCtrller.Instance.m_data;
				Dictionary<TeamLeaderID, LeaderMilitaryData> leaderForces = m_data.m_leadersForce;
				// Throws KeyNotFoundException if the leader has no entry in m_leadersForce.
				m_leaderForce = leaderForces[m_leader];
				
				// Activation comes before the refresh steps because Unity refuses StartCoroutine
				// on an inactive object, and ShowDiamondBtn may start one.
				base.gameObject.SetActive(isShow);
				
				ShowLeader();
				
				ShowPopulation();
				
				ShowUnitMaker();
				
				ShowDiamondBtn();
				
				ShowAllowCreateUnits();
                UpdateRes();
			}
			else{
				base.gameObject.SetActive(isShow);
				mAlert = null;
			}
		}
		
		private void ShowLeader()
		{
			m_leaderIcon.spriteName = m_leader.ToString();
			m_leaderName.text = UtilLocalization.GetDisplayName(m_leader.ToString());
			int rank = BarracksCtrller.GetLeadersLv(m_leader);
			if(rank > 0)
			{
				m_leaderRank.spriteName = "LeaderRank_" + rank.ToString();
			}

            //skill
            m_leaderSkillIcon.spriteName = m_leaderForce.Skill.ToString();
            m_leaderSkillDescLabel.text = m_leaderForce.SkillDescription;
		
		}
		
		private void ShowPopulation()
		{
            // For example, max 20 and target 12 give 8 free places, the label "12/20" and a bar at
            // 0.6.
            _remainPlaces = m_leaderForce.MaxPopulation - m_leaderForce.TargetPopulation;
            m_spaceValue.text = m_leaderForce.TargetPopulation + "/" + m_leaderForce.MaxPopulation;
			m_spaceBar.value = ((float)m_leaderForce.TargetPopulation)/((float)m_leaderForce.MaxPopulation);
		}
		
		private void ShowUnitMaker()
		{
			List<UnitIDEnum> unitsList = new List<UnitIDEnum>();
			// Assigned types with a positive count take priority over types still being created.
			foreach(UnitIDEnum unit in m_leaderForce.m_curAssignedUnits.Keys)
			{
				if(unitsList.Count == UI_UNITS_NBR)
					break;
				
				if(m_leaderForce.m_curAssignedUnits[unit] > 0)
				{
					unitsList.Add(unit);
				}
			}
			// Types being created fill the list only if no assigned type was found, because the
			// list holds at most UI_UNITS_NBR entries.
			foreach(UnitIDEnum unit in m_leaderForce.m_creatingUnits.Keys)
			{
				if(unitsList.Count == UI_UNITS_NBR)
					break;
				
				if(!unitsList.Contains(unit))
					unitsList.Add(unit);
			}
            // Collected first because removing from m_unitList while enumerating it would throw
            // InvalidOperationException.
            List<UnitIDEnum> removeList = new List<UnitIDEnum>();
            // Entries that are no longer chosen are removed and new ones appended, so a type that
            // stays chosen keeps its position.
            foreach (UnitIDEnum leaderUnit in m_unitList)
            {
                if (!unitsList.Contains(leaderUnit))
                {
                    removeList.Add(leaderUnit);
                }
            }
            foreach (UnitIDEnum removeUnit in removeList)
            {
                m_unitList.Remove(removeUnit);
            }
            foreach (UnitIDEnum unit in unitsList)
            {
                if (!m_unitList.Contains(unit))
                {
                    m_unitList.Add(unit);
                }
            }
            if (m_unitList.Count > 0)
            {
                m_unitMaker.Show(true, m_unitList[0], m_leaderForce);
            }
            else
            {
                m_unitMaker.Show(false);
            }
		}
		
		private void ShowDiamondBtn()
		{
			// Each call with a non-empty queue starts another refresh coroutine.
			if(m_leaderForce.m_creatingUnitsQueue.Count > 0)
			{
				StartCoroutine(UpdateDiamondCount());
			}else{
				m_finishBtn.gameObject.SetActive(false);
			}
		}
		
		private IEnumerator UpdateDiamondCount()
		{
			m_finishBtn.gameObject.SetActive(true);
			// Refreshes the cost once per second and hides the button once the cost drops to zero.
			while(m_leaderForce.CostDiamond > 0)
			{
				m_diamondLabel.text = "x" + m_leaderForce.CostDiamond;
				yield return new WaitForSeconds(1.0f);
			}
			m_finishBtn.gameObject.SetActive(false);
		}
		
		private void ShowAllowCreateUnits()
		{
			Transform grid = m_unitGrid;
			
			List<UnitIDEnum> units = new List<UnitIDEnum>(m_data.m_allUnitsLevel.Keys);
            // Ascending by unlock level, so earlier-unlocked units come first; List.Sort is
            // unstable, so units with equal levels may swap.
            units.Sort(CompareUnlock);
			int cells = grid.childCount;
            int cellCount = 0;

            List<Transform> removeList = new List<Transform>();
			
            for (; cellCount < units.Count; cellCount++)
            {
                UnitIDEnum unit = units[cellCount];
                int level = m_data.m_allUnitsLevel[unit];

                Transform cell;
                // Children are reused by index; only missing cells are created from the prefab.
                if (cellCount < cells)
                {
                    cell = grid.GetChild(cellCount);
                }
                else
                {
                    cell = UtilGO.CreateCell<Transform>(grid.gameObject, string.Format("cell{0}",cellCount), "UI/Defense/Barracks/UI_UnitCell");
                    cell.localScale = Vector3.one;
                }
                UI_UnitCell unitCell = cell.GetComponentInChildren<UI_UnitCell>();
                // The cell for m_unitList[0] is marked selected; with an empty list, none is.
                unitCell.Init(unit, level, m_unitList.Count > 0 && m_unitList[0] == unit);
                
                // Init guide item
                if (mGuideItem == null && unit == GuideController.Instance.US_Schoolfield_GuideUnitId)
                {
                    mGuideItem = unitCell;
                }
            }
            // Children past the unit count are left over from an earlier, longer list.
            for (; cellCount < cells; cellCount++)
            {
                removeList.Add(grid.GetChild(cellCount));
            }
			
			foreach(Transform t in removeList)
			{
				// Destroy takes effect at the end of the frame, so deactivating first removes the
				// cell from view at once.
				t.gameObject.SetActive(false);
				GameObject.Destroy(t.gameObject);
			}

			UIGrid gridObject = grid.GetComponent<UIGrid>();
			gridObject.enabled = true;
			gridObject.Reposition();
            
            CheckGuide();
        }

        private UI_UnitCell mGuideItem;
        
        public UI_UnitCell GuideItem
        {
            get { return mGuideItem; }
        }
		
		public void OnExitBtn()
		{
         	UniLog.Log("OnExitBtn()");
			Show(false);
			BarracksCtrller.Instance.m_ui_barracks.Show(true);
		}
		
		private void OnRepairBtn(GameObject go)
		{
            UniLog.Log("OnRepairBtn() " + m_leader);
            BarracksCtrller.RepairTeam(m_leader, false);
		}
		
		public void OnFinishBtn()
		{
            UniLog.Log("OnFinishBtn()");
			// Fallback unit name when nothing is being created; otherwise the first key being
			// created is named in the prompt.
			UnitIDEnum unit = UnitIDEnum.UU_Crab;
			foreach(UnitIDEnum unitID in m_leaderForce.m_creatingUnits.Keys)
			{
				unit = unitID;
				break;
			}
			mAlert = UIAlert.ShowTip(UtilLocalization.GetDisplayName("Instant"),
                string.Format(UtilLocalization.GetDisplayDesc("CompleteTrain"), UtilLocalization.GetDisplayName(unit)),
                delegate()
                {
					// Both callbacks clear mAlert so that CloseAlert does not act on a dismissed
					// alert.
					mAlert = null;
                    BarracksCtrller.FinishMake(m_leader);
                },
				delegate()
				{
					mAlert = null;
				},
                                AlertStyle.Normal);
			GuideController.Instance.CheckGuide(GuideIDEnum.US_Schoolfield_UnitUseDiamond,mAlert,this);
		}
		
		public void CloseAlert()
		{
			// Unity's object-to-bool conversion is false for null or destroyed alerts.
			if(mAlert)
			{
				mAlert.Close();
			}
		}

        public TeamLeaderID GetLeader()
        {
            return m_leader;
        }
		
		public void OnAssignedUnitChanged(TeamLeaderID leader, UnitIDEnum unit)
		{
			// Refreshes everything except the leader header; a different leader only logs a
			// warning.
			if(leader == m_leader)
			{
				ShowPopulation();
				
				ShowUnitMaker();
				
				ShowDiamondBtn();
				
				ShowAllowCreateUnits();
			}
			else
			{
				UniLog.LogWarning("Leader Error!");
			}
		}
		
		void OnEnable()
		{
			// Subscribed only while enabled; OnDisable removes the handler so a hidden panel gets
			// no resource events.
			GameMgr.Data.userAsset.OnResValueChanged += OnResChange;
            UpdateRes();
		}
		void OnDisable()
		{
			GameMgr.Data.userAsset.OnResValueChanged -= OnResChange;
		}
		
		private void OnResChange(ResourceType rt)
		{
			UpdateRes();
		}
		
		protected void UpdateRes()
		{
		}
        private static int CompareUnlock(UnitIDEnum a, UnitIDEnum b)
        {
            int aLevel = UnlockManager.GetUnlockLv(a);
            int bLevel = UnlockManager.GetUnlockLv(b);
            return aLevel.CompareTo(bLevel);
        }
        
        private void CheckGuide()
        {
            // The choose-unit guide is checked first; the instant-finish guide is checked only
            // when the first did not trigger.
            if (mGuideItem != null && GuideController.Instance.CheckGuide(GuideIDEnum.US_Schoolfield_ChooseUnit,mGuideItem))
            {
				return;
            }
            if(GuideController.Instance.CheckGuide(GuideIDEnum.US_Schoolfield_UnitInstant,this))
            {
                return;
            }
            
        }
    }
}
