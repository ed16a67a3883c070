/*
 * Mission condition that turns true once the configured unit enters a watched trigger. The base
 * class handles the trigger subscriptions, and Text shows progress as 1/1 or 0/1.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Name("Check Transfer Unit In Scene")]
	[Category("#Siege.Mission/Trigger")]
	public class CheckTransferByUnit:CheckTriggerEvent
	{
		public BaseUnit unit;

		/// <summary>
		/// Latched: once set, it is never cleared here.
		/// </summary>
		bool m_checked;
		
		protected override string OnInit()
		{
			return base.OnInit();
		}

		protected override void OnAwake()
		{
			base.OnAwake();
		}

		protected override string info
		{
			get
			{
				if (m_singleTriggerMode)
				{
					if (m_trigger == null) return "<color=#ff0000ff>trigger not set</color>";
					return unit==null?"<color=#ff0000ff>unit not set</color>": "<color=#008080ff>Transfer</color>[<color=#ffa500ff><i>" + unit.name + "</i></color>]";
				}
				if(m_triggers == null) return "<color=#ff0000ff>triggers not set</color>";
				return unit == null ? "<color=#ff0000ff>unit not set</color>":"<color=#008080ff>Transfer</color>[<color=#ffa500ff><i>" + unit.name + "</i></color>]";
			}
		}

		protected override bool DoCheck()
		{
			return m_checked;
		}

		public override string Text()
		{
			return ColorText(text, m_checked ? "1/1" : "0/1");
		}

		protected override void Terminate()
		{
			base.Terminate();
		}
		
		protected override void OnTriggerBegan(GridsTrigger other)
		{
			// Searches the triggering object and its parents, so a trigger on a child of the unit
			// still counts.
			var tempUnit = other.GetComponentInParent<Unit>();
			if (tempUnit == null)
			{
				return;
			}
			// Compared by reference against the configured unit; any other unit entering is
			// ignored.
			if (tempUnit == unit)
			{
				m_checked = true;
			}
		}
	}
}
