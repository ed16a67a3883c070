/*
 * Makes other units taunted by the agent's battle component for tauntTime (default 3). A single
 * tauntTarget that resolves through UnitManager to a unit with a battle component takes priority;
 * only that unit is taunted, and the task succeeds. Otherwise every usable entry in tauntList is
 * taunted.
 */
using UnityEngine;
using NodeCanvas;

using NodeCanvas.Variables;
namespace valriren
{
	[Category("#Siege.Unit")]
	[Name("Taunt")]
	public class Action_Taunt : UnitActionTask
	{
		public BBGameObjectList tauntList = new BBGameObjectList();
		public BBGameObject tauntTarget = new BBGameObject();
		public float tauntTime = 3;
		protected override string info
		{
			get
			{
				return string.Format("Taunt [{0}] [{1}]", tauntList.dataName, tauntTarget.dataName);
			}
		}
		protected override void OnExecute()
		{
			if(tauntTarget != null && tauntTarget.value != null && agentUnit != null)
			{
				BaseUnit target = UnitManager.GetUnit(tauntTarget.value);
				if(target && target.battle)
				{
					target.battle.Taunt(agentUnit.battle, tauntTime);
					EndAction(true);
					return;
				}
			}

			if(tauntList != null && tauntList.value.Count > 0 && agentUnit != null)
			{
				// Null entries and objects without a BattleComponent are skipped, but the task
				// still succeeds; a list of two null entries, for example, ends with success.
				foreach(var u in tauntList.value)
				{
					if(u == null)
						continue;

					BattleComponent bc = u.GetComponent<BattleComponent>();
					if(bc)
						bc.Taunt(agentUnit.battle, tauntTime);
					
				}
				EndAction(true);
				return ;
			}
			EndAction(false);
		}
		
	}
}
