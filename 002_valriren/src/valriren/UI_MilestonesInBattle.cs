/*
 * Drives an in-battle victory-point bar and its milestone markers. InitUI must run first: it
 * spaces the small markers along the bar, localizes the large markers' labels and sets the
 * manager's static callbacks. Phase clears queue milestone indices, only the queue head animates,
 * and OnAnimationFinished pops it and starts the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace valriren
{
	public class UI_MilestonesInBattle : MonoBehaviour
	{
		public UISlider m_vpBar;
		
		public UISprite[] m_milestones;
		public UISprite[] m_milestonesXL;
		
		private VictoryPointManager m_vpMgr;
		
		/// <summary>
		/// Pending milestone indices; the head is the one currently animating.
		/// </summary>
		private List<int> m_eventQ;
		
		public static Action OnPlayLastAmimationFinished = delegate{};
		
		public static bool isSummary = false;
		
		public void InitUI()
		{
			m_vpMgr = LevelSingleton<VictoryPointManager>.Instance;
			
			m_vpBar.value = 0f;
			
			m_eventQ = new List<int>();
			
			isSummary = false;
			
			UISprite sprite = m_vpBar.gameObject.GetComponent<UISprite>();
			
			Vector3[] corners = sprite.worldCorners;
			
			// World x of the bar's edges; a milestone fraction of 0.5 puts its marker at the
			// midpoint.
			float leftPos = corners[0].x;
			float rightPos =  corners[3].x;
			
			for (int i = 0; i < VictoryPointManager.MILESTONES.Length; i++)
			{
				float posX = leftPos + VictoryPointManager.MILESTONES[i] * (rightPos - leftPos);
				
				Vector3 oldP = m_milestones[i].transform.position;
				
				m_milestones[i].transform.position = new Vector3(posX, oldP.y, oldP.z);
			}
			
			SetText();
			
			// Plain assignment replaces any handler set earlier instead of adding to it.
			VictoryPointManager.OnCurVitoryPointChange = OnCurVitoryPointChange;
			
			VictoryPointManager.OnPhase1Clear = OnPhase1Clear;
			VictoryPointManager.OnPhase2Clear = OnPhase2Clear;
			VictoryPointManager.OnPhase3Clear = OnPhase3Clear;
		}
		
		private void SetText()
		{
			for (int i = 0; i < m_milestonesXL.Length; i++)
			{
				UILabel label = m_milestonesXL[i].transform.Find("Label").GetComponent<UILabel>();
				
				label.text = UtilLocalization.GetDisplayName("Milestone_" + i);
			}
		}
		
		private void OnCurVitoryPointChange()
		{
			// Float division, so 30 of 120 points gives 0.25 rather than integer 0.
			m_vpBar.value = (float)m_vpMgr.CurVictoryPoint / (float)m_vpMgr.MaxVictoryPoint;
		}
		
		private void OnPhase1Clear()
		{
			Insert(0);
		}
		private void OnPhase2Clear()
		{
			Insert(1);
		}
		private void OnPhase3Clear()
		{
			Insert(2);
		}
		
		public bool IsPlaying()
		{
			return !(m_eventQ.Count == 0);
		}
		
		private void Insert(int index)
		{
			// Only an empty queue starts playback; otherwise the index waits for earlier
			// animations.
			bool isEmpty = m_eventQ.Count == 0;
			
			m_eventQ.Add(index);
			
			if (isEmpty)
			{
				PlayAnimation(index);
			}
		}
		
		private void Remove()
		{
			if (m_eventQ.Count != 0)
			{
				m_eventQ.RemoveAt(0);
			}
			
			if (m_eventQ.Count != 0)
			{
				PlayAnimation(m_eventQ[0]);
			}
		}
		
		private void PlayAnimation(int index)
		{			
			if (index < m_milestones.Length)
			{	
				MoveZoomMilestone(index);
			}
		}		
		
		public void OnAnimationFinished()
		{
			// A count of 1 means the finishing animation is the last queued one, so this runs
			// before Remove pops it.
			if (m_eventQ.Count == 1 && isSummary)
			{
				OnPlayLastAmimationFinished();
			}
			
			Remove();
		}
		
		private void MoveZoomMilestone(int index)
		{
			MoveZoomSprite(m_milestonesXL[index], m_milestones[index]);		
		}
		
		private void MoveZoomSprite(UISprite from, UISprite to)
		{
			TweenPosition tween = from.gameObject.GetComponent<TweenPosition>();
			
			// The large sprite's tween ends at the small marker's local position.
			tween.to = to.transform.localPosition;
			from.gameObject.SetActive(true);
		}
	}
}
