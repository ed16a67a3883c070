/*
 * Base condition that caches the agent's Unit from UnitManager at init. It stays null when there
 * is no agent or the lookup is not a Unit.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace valriren
{
	[Name("")]
	[Category("")]
	public class UnitConditionTask : ConditionTask
	{		
		protected Unit agentUnit = null;
	
		protected override string OnInit()
		{
			agentUnit = agent == null ? null : UnitManager.GetUnit(agent.gameObject) as Unit;
			return null;
		}
		
	}
}
