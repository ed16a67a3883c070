/*
 * Unit condition that is true when the agent unit's current morph state equals the selected state,
 * and false when there is no agent unit.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Unit")]
	[NodeCanvas.Name("Check Unit Morph State")]
	public class CheckUnitMorphState : UnitConditionTask
	{
		public UnitMorphState state;

		protected override string info
		{
			get
			{
				return string.Format("Check  Morph State [{0}]", state);
			}
		} 

		protected override string OnInit()
		{
			return base.OnInit ();
		}
		

		protected override bool OnCheck()
		{
			if (agentUnit == null)
			{
				return false;
			}

			if (agentUnit.currentMorphState == state)
			{
				return true;
			}
			return false;
		}

	}
}
