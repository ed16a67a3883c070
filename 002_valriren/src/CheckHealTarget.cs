/*
 * Asks the agent unit to refresh its heal target from the one saved on the blackboard, and writes
 * the answer back.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

[Name("Update Heal Target")]
[Category("#Siege.Unit")]
public class CheckHealTarget : UnitConditionTask
{

	public NodeCanvas.Variables.BBGameObject saveAs = new NodeCanvas.Variables.BBGameObject();

	protected override string info {
		get {
			return string.Format("Update Heal Target [{0}]", saveAs.dataName);
		}
	}

	protected override bool OnCheck ()
	{
		if (agentUnit && agentUnit.canHeal) {
			var ret = agentUnit.UpdateHealTarget(saveAs.value);
			// The stored target is passed in and compared with the result, so an unchanged target
			// gives false and the condition fires only when the target changes.
			if (ret != saveAs.value){
				saveAs.value = ret;
				return true;
			}
		}
		return false;
	}
}
