/*
 * Behaviour-tree action that tells the agent's unit its command is complete, then ends with
 * success even when no unit was resolved.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Unit")]
[Name("Command Complete")]
public class Action_CommandComplete : ActionTask {

	protected valriren.Unit unit = null;

	protected override string info{
		get{
			return "Command Complete";
		}
	}
	
	protected override string OnInit(){
		if(agent)
		{
			// Resolved once at init; a BaseUnit that is not a Unit leaves this null.
			unit = valriren.UnitManager.GetUnit(agent.gameObject) as valriren.Unit;
		}
		return null;
	}
	
	protected override void OnExecute(){
		if(unit)
		{
			unit.CommandComplete();
		}
		EndAction(true);
	}
}
