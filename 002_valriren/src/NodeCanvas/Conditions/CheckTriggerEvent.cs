/*
 * Base for mission conditions driven by trigger events. OnInit subscribes OnTriggerBegan either to
 * the single m_trigger or to every non-null entry of m_triggers, and Terminate removes the same
 * subscriptions. Subclasses override OnTriggerBegan to record what they need.
 */
using System.Collections.Generic;
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Name("")]
	[Category("")]
	[AgentType(typeof(Transform))]
	public class CheckTriggerEvent : CheckMissionBase
	{
		public SpaceTrigger m_trigger;
		public List<SpaceTrigger> m_triggers;
		/// <summary>
		/// Chooses which of the two fields is used; the other is ignored. Changing it between init
		/// and Terminate would unsubscribe from a different set than was subscribed.
		/// </summary>
		public bool m_singleTriggerMode = true;
		
		protected override string OnInit()
		{
			if (m_singleTriggerMode)
			{
				if (m_trigger)
				{
					m_trigger.OnTriggerBeganCallback += OnTriggerBegan;
				}
			}
			else if (m_triggers != null)
			{
				int count = m_triggers.Count;
				for (int i = 0; i < count; i++)
				{
					if (m_triggers[i])
					{
						m_triggers[i].OnTriggerBeganCallback += OnTriggerBegan;
					}
				}
			}
			return base.OnInit();
		}

		protected override string info
		{
			get { return "CheckTriggerEvent"; }
		}

		protected override void Terminate()
		{
			if (m_singleTriggerMode)
			{
				if (m_trigger)
				{
					m_trigger.OnTriggerBeganCallback -= OnTriggerBegan;
				}
			}
			else if (m_triggers != null)
			{
				int count = m_triggers.Count;
				for (int i = 0; i < count; i++)
				{
					if (m_triggers[i])
					{
						m_triggers[i].OnTriggerBeganCallback -= OnTriggerBegan;
					}
				}
			}
		}

		protected virtual void OnTriggerBegan(GridsTrigger other)
		{
			
		}
	}
}
