/*
 * Links one mission to the battle UI's mission panels and forwards updates to them. Start claims
 * GUI slots: a main mission takes every panel's main slot, and any other mission takes the first
 * free branch slot of each panel. UpdateContent and Success then reach only the claimed slots, and
 * they do nothing until Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Conditions;

namespace valriren
{
	public class UIMission : MonoBehaviour 
	{
		public MissionType m_missionType;
		List<UIMissionGUI> m_GUI;

		void Awake()
		{
			// Removes every DialogueActor component on this object as soon as it wakes.
			DialogueActor[] das = GetComponents<DialogueActor>();
			if(das != null)
			{
				for( int i = 0, count = das.Length; i < count; ++i)
				{
					DialogueActor da = das[i];
					if(da)
					{
						GameObject.Destroy(da);
					}
				}
			}
		}
		void Start()
		{
			if( null == m_GUI ) 
			{
				m_GUI = new List<UIMissionGUI>();
			}
			
			if(UI_Battle.Instance == null)
			{
				this.enabled = false;
				return;
			}

			UIMissionPanel[] missionPanels = UI_Battle.Instance.m_MissionPanels;
			
			if( MissionType.Main == m_missionType )
			{
				for(int i =0, count = missionPanels.Length; i<count; ++i)
				{
					UIMissionPanel panel = missionPanels[i];
					if(panel.m_main)
					{
						m_GUI.Add(panel.m_main);
					}
				}
			}
			else
			{
				for(int i =0, count = missionPanels.Length; i<count; ++i)
				{
					UIMissionPanel panel = missionPanels[i];
					// Marking a slot used lets a second mission take branch2 and leaves a third
					// mission with nothing from that panel.
					if(panel.m_branch1.used == false)
					{
						panel.m_branch1.used = true;
						m_GUI.Add(panel.m_branch1);
					}
					else if(panel.m_branch2.used == false)
					{
						panel.m_branch2.used = true;
						m_GUI.Add(panel.m_branch2);
					}
				}
			}
		}
		
		public void UpdateContent(SortedList<string, CheckMissionBase> mission)
		{
			if( null == m_GUI || m_GUI.Count <= 0 )
			{
				return;
			}
			
			for( int i=0, count = m_GUI.Count; i<count; ++i )
			{
				m_GUI[i].UpdateContent ( mission );
			}
		}

		public void Success(string t)
		{
			if( null == m_GUI || m_GUI.Count <= 0 )
			{
				return;
			}
			
			for( int i=0, count = m_GUI.Count; i<count; ++i )
			{
				m_GUI[i].Success ();
			}			
		}
	}

}
