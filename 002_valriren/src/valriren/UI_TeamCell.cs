/*
 * Shows one team leader's slot in the barracks list. An empty or inactive leader gets only a lock
 * outline; otherwise the slot shows the leader's name, icon and rank, the first unit type they
 * will hold with its current count, and a training countdown. Show caches the leader and its
 * military data so later calls may leave them out. ShowTimer bumps a generation counter that each
 * UpdateTimer coroutine checks after every wait, so only the newest countdown keeps running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using valriren.UI.Framework;
namespace valriren
{
    public class UI_TeamCell : UICell
	{
		private const int UNIT_TYPE_NBR = 2;
		
		public UIWidget		m_wLeader;
		public UILabel		m_leaderName;
		public UISprite		m_leaderIcon;
		public UISprite		m_rankIcon;
		
		public UIWidget 	m_wUnits;
		public UISprite 	m_unitIcon;
		public UILabel  	m_unitCountLabel;
		public UISprite		m_lockMark;
		
		public UIWidget		m_wTimer;
		public UIProgressBar m_timerBar;
		public UILabel		m_timerLabel;
		public UIButton		m_finishBtn;
		public UILabel      m_diamondCount;
        private UIButton m_repairButton;
		public UIButton m_cellButton;
		public override UIButton CellButton
		{
			get{ return m_cellButton;}
		}
		private TeamLeaderID	m_leader;
		private bool			m_isLock;
		private LeaderMilitaryData		m_leaderForce;
		private UnitIDEnum		m_unitID;
		private int				m_unitCount;
		
		private float			m_timeLeft;
		private float			m_totalTime;
		/// <summary>
		/// Incremented by each ShowTimer call; a running UpdateTimer compares its captured copy
		/// against this to learn that it was superseded.
		/// </summary>
		private int				m_timerGen;
	
		void OnDestory()
		{
			if(m_cellButton)
				EventDelegate.Remove(m_cellButton.onClick, OnCellButton);
		}
		
		public void Show(bool isShow, TeamLeaderID leader = TeamLeaderID.Undefine, LeaderMilitaryData leaderForce = null)
		{
			if(isShow)
			{
				base.gameObject.SetActive(isShow);
				if(leader != TeamLeaderID.Undefine)
					m_leader = leader;
				
				// With no leader ever assigned, only the lock mark is shown and no military data
				// is read.
				if(m_leader == TeamLeaderID.Undefine)
				{
					ShowLeaderOutline(true);
				}else{
					// When leaderForce is null the previously cached data is used, so the first
					// Show of a real leader must pass it.
					if(leaderForce != null)
						m_leaderForce = leaderForce;
					
					m_isLock = !m_leaderForce.IsActived;
					
					ShowLeaderOutline(m_isLock);
					
					if(!m_isLock)
					{
						m_unitID = UnitIDEnum.None;
						// Only the first key in the dictionary's enumeration order is displayed.
						List<UnitIDEnum> unitsIfFinishedCreating = new List<UnitIDEnum>(m_leaderForce.UnitsIfFinishedCreating.Keys);
						if(unitsIfFinishedCreating.Count > 0){
							m_unitID = unitsIfFinishedCreating[0];
						}
						
						//Units
						if(m_unitID == UnitIDEnum.None){
							m_wUnits.transform.localScale = Vector3.zero;
						}else{
							m_wUnits.transform.localScale = Vector3.one;
							
							m_unitIcon.spriteName = m_unitID.ToString();
							//count
							m_unitCount = 0;
							List<UnitIDEnum> curAssignedUnits = new List<UnitIDEnum>(m_leaderForce.m_curAssignedUnits.Keys);
							if(curAssignedUnits.Contains(m_unitID)){
								// Count of that type already assigned; it stays 0 when the type
								// has no assigned entry.
								m_unitCount = m_leaderForce.m_curAssignedUnits[m_unitID];
							}
							m_unitCountLabel.text = "x " + m_unitCount;
						}
						
						//Leader
						m_leaderName.text = UtilLocalization.GetDisplayName(m_leader.ToString());
						m_leaderIcon.spriteName = m_leader.ToString();
						//rank
						int rank = BarracksCtrller.GetLeadersLv(m_leader);
						// A rank of 0 or less leaves the rank sprite as it was.
						if(rank > 0)
						{
							m_rankIcon.spriteName = "LeaderRank_" + rank.ToString();
						}
	
						//Timer 
						ShowTimer();
					}
				}
			}else{
				base.gameObject.SetActive(isShow);
			}
		}
		
		private void ShowLeaderOutline(bool isShow)
		{
			// Locked hides the leader, units and timer and shows only the lock mark; unlocked does
			// the reverse, and Show then rescales units and timer to their own state.
			m_lockMark.transform.localScale = (isShow)?Vector3.one:Vector3.zero;
			
			m_wLeader.transform.localScale = (isShow)?Vector3.zero:Vector3.one;
			m_wUnits.transform.localScale = (isShow)?Vector3.zero:Vector3.one;
			m_wTimer.transform.localScale = (isShow)?Vector3.zero:Vector3.one;
		}
		
		public void OnCellButton()
		{
			if(m_leader != TeamLeaderID.Undefine && !m_isLock)
			{
                if (BarracksCtrller.Instance.m_ui_barracks)
                {
                    BarracksCtrller.Instance.m_ui_barracks.Show(false);
                }
                
                if (BarracksCtrller.Instance.m_ui_teamConfig)
                {
                    BarracksCtrller.Instance.m_ui_teamConfig.Show(true, m_leader);
                }
			}
		}
		
		public void OnFinishBtn()
		{
            UniLog.Log("OnFinishBtn()");
			// On confirm, OnFinishMake completes training for this cell's leader; cancel does
			// nothing.
			UIAlert.ShowTip(UtilLocalization.GetDisplayName("Instant"),
                string.Format(UtilLocalization.GetDisplayDesc("CompleteTrain"), UtilLocalization.GetDisplayName(m_leaderForce.CreatingUnit)),
                            OnFinishMake,null,AlertStyle.Normal);
		}
		
		private void OnFinishMake()
		{
			BarracksCtrller.FinishMake(m_leader);
		}
		
		private void OnRepairButton(GameObject go)
		{
            UniLog.Log("OnRepairButton" + m_leader);
            BarracksCtrller.RepairTeam(m_leader, false);
		}
		
		private void ShowTimer()
		{
			m_timerGen++;
			m_timeLeft = m_leaderForce.TimeLeft;
			m_totalTime = m_leaderForce.TotleTime;
			if(m_timeLeft > 0)
			{
                // Only leaders listed as currently creating units get a live countdown; otherwise
                // the timer keeps the scale ShowLeaderOutline gave it.
                if (BarracksCtrller.Instance.m_data.m_creatingUnitsleaders.Contains(m_leader))
				{
					// Each Show call while training starts another coroutine; earlier ones end
					// at their next wake.
					StartCoroutine(UpdateTimer());
				}
			}else{
				m_wTimer.transform.localScale = Vector3.zero;
			}
		}
		
		IEnumerator UpdateTimer()
		{
			// A fixed finish moment lets each tick recompute the remaining time instead of
			// subtracting one second, so late wakes do not drift the display.
			float	finishTime = Time.time + m_timeLeft;
			int		gen = m_timerGen;
			m_wTimer.transform.localScale = Vector3.one;
            while (m_timeLeft > 0)
			{
				m_timeLeft = finishTime - Time.time;
				
				// Fraction elapsed, e.g. a total of 60 s with 15 s left gives 0.75.
				m_timerBar.value = 1 - m_timeLeft/m_totalTime;
				m_timerLabel.text = UtilConvert.ToTimeString(m_timeLeft);
				m_diamondCount.text = "x" + m_leaderForce.CostDiamond;
									
				yield return new WaitForSeconds(1.0f);
				// A newer ShowTimer call has started its own coroutine, so this one stops without
				// hiding the timer.
				if(gen != m_timerGen)
					yield break;
			}
			m_wTimer.transform.localScale = Vector3.zero;
		}
	}
}
