/*
 * Mission condition that becomes true once any watched trigger reports a trigger-began event, and
 * stays true afterwards. The base class subscribes OnTriggerBegan to one trigger or to a list,
 * depending on m_singleTriggerMode.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Trigger")]
	[Name("Check Reach")]
	public class CheckReachTrigger:CheckTriggerEvent
	{
		/// <summary>
		/// Latched flag: nothing in this class sets it back to false.
		/// </summary>
		bool m_reach;
		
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
					return m_trigger == null ? "<color=#ff0000ff>trigger not set</color>" : "<color=#008080ff>Reach</color>[<color=#ffa500ff><i>" + m_trigger.name + "</i></color>]";
				}
				// In list mode the label shows only how many triggers are set.
				return m_triggers == null ? "<color=#ff0000ff>triggers not set</color>" : "<color=#008080ff>Reach</color>[<color=#ffa500ff><i>" +"triggers["+m_triggers.Count+"]"+ "</i></color>]";
			}
		}

		protected override bool DoCheck()
		{
			return m_reach;
		}

		public override string Text()
		{
			return text;
		}

		protected override void Terminate()
		{
			base.Terminate();
		}

		protected override void OnTriggerBegan(GridsTrigger other)
		{
			m_reach = true;
		}
	}
	
	
}
