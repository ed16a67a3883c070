/*
 * Shows the unit type a leader is building: its icon, an "existing/total" count, and then its
 * description, a waiting marker or a live countdown, depending on whether that type is finished,
 * queued or in production. The X button cancels queued units or, when all are built, kills the
 * existing ones through the barracks callback.
 */
using UnityEngine;
using System.Collections;

namespace valriren
{
    public class UI_UnitMakerCell : MonoBehaviour
	{
		public UISprite		m_unitIcon;
		public UILabel		m_countLabel;
		public UIButton		m_unitXBtn;
		
		public UIWidget		m_wSelf;
		public UIWidget		m_wTimer;
		public UIProgressBar m_timerBar;
		public UILabel		m_timerLabel;
		
		public UILabel		m_unitDescLabel;
        
		private UnitIDEnum	m_unitID;
		private LeaderMilitaryData	m_leaderForce;
		
        private int m_exist;
        private int m_total;
		
		private UnitMakeState	m_makeState;
		
		private UnitLevelData	m_unitLvData;
		
		/// <summary>
		/// Units the leader will hold once creation finishes; UI_UnitCell compares it with
		/// population capacity.
		/// </summary>
		public int totalUnitsCount
		{
			get{ return m_total; }
		}
		
		public void Show(bool isShow, UnitIDEnum unitID = UnitIDEnum.None, LeaderMilitaryData leaderForce = null)
		{
			if(isShow)
			{
				m_unitID = unitID;
				m_unitIcon.spriteName = m_unitID.ToString();
				
				m_leaderForce = leaderForce;
				
                m_exist = 0;
                if (m_leaderForce.m_curAssignedUnits.ContainsKey(m_unitID))
                {
                    m_exist = m_leaderForce.m_curAssignedUnits[m_unitID];
                }
                m_total = 0;
                if (m_leaderForce.UnitsIfFinishedCreating.ContainsKey(m_unitID))
                {
                    m_total = m_leaderForce.UnitsIfFinishedCreating[m_unitID];
                }
                // For example, 3 built and 5 expected gives "3/5", and m_exist < m_total means
                // some units are still queued.
                m_countLabel.text = m_exist + "/" + m_total;
				
                m_makeState = GetMakeState();
                UniLog.Log(m_unitID.ToString()+" : "+m_makeState.ToString());
				
				ShowTimer();

                // Hiding uses alpha, so the object and any running timer coroutine stay active.
                m_wSelf.alpha = isShow ? 1 : 0;
			}
			else
			{
                m_wSelf.alpha = isShow ? 1 : 0;
			}
			
		}
		
		private void ShowTimer()
		{
			switch(m_makeState)
			{
				case UnitMakeState.Made:
					m_wTimer.alpha = 0;
					m_unitDescLabel.alpha = 1;
					m_unitDescLabel.text = UtilLocalization.GetDisplayDesc(m_unitID.ToString());
                    UniLog.Log("m_goTimer.SetActive(false);");
					break;
				case UnitMakeState.Waiting:
					m_wTimer.alpha = 1;
                    m_timerLabel.text = "WAITING";
					m_timerBar.value = 0;
					break;
				case UnitMakeState.Making:
					m_wTimer.alpha = 1;
					// Throws KeyNotFoundException if the unit has no level entry in
					// m_allUnitsLevel.
					m_unitLvData = UnitLevelData.Get(m_unitID, BarracksCtrller.Instance.m_data.m_allUnitsLevel[m_unitID]);
					m_unitDescLabel.alpha = 0;
					StartCoroutine(UpdateTimer());
					break;
			}
		}
		
		private IEnumerator UpdateTimer()
		{
            // m_makeState changes only in Show, so the loop runs every 0.1 s until a later Show
            // sets another state.
            while (m_makeState == UnitMakeState.Making)
            {
                m_timerLabel.text = UtilConvert.ToTimeString(m_leaderForce.CurUnitTimeLeft);
                // Fraction done: for example, a 30 s unit with 12 s left gives 0.6.
                m_timerBar.value = (m_unitLvData.Time - m_leaderForce.CurUnitTimeLeft) / m_unitLvData.Time;

                yield return new WaitForSeconds(0.1f);
            }
		}
        private UnitMakeState GetMakeState()
        {
            // An empty queue means nothing is in production, so every type counts as made.
            if (m_leaderForce.m_creatingUnitsQueue.Count > 0)
            {
                if (m_unitID == m_leaderForce.CreatingUnit)
                {
                    return UnitMakeState.Making;
                }
                else if (m_leaderForce.m_creatingUnits.ContainsKey(m_unitID))
                {
                    return UnitMakeState.Waiting;
                }
                else
                {
                    return UnitMakeState.Made;
                }
            }
            else
            {
                return UnitMakeState.Made;
            }
        }

		public void OnXBtn()
		{
			// Fewer existing units than expected means some are still queued, so those are
			// cancelled.
			if(m_exist < m_total)
			{
                BarracksCtrller.Instance.m_callBack.LeaderCancelCreateUnitReq(BarracksCtrller.Instance.m_ui_teamConfig.GetLeader(), m_unitID);
            }else if(m_exist == m_total && m_exist > 0){
                BarracksCtrller.Instance.m_callBack.LeaderKillUnitReq(BarracksCtrller.Instance.m_ui_teamConfig.GetLeader(), m_unitID);
            }
		}
	}
}
