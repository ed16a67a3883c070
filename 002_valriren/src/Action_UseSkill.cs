/*
 * Makes the agent unit cast its default skill at the blackboard target list, and keeps the task
 * running until the unit is no longer using a skill. It fails at once if the agent is not a Unit,
 * cannot use skills, or the list is unset. Stopping the task early cancels a skill still in use.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

using NodeCanvas.Variables;

[Name("Use Skill")]
[Category("#Siege.Unit")]
[AgentType(typeof(valriren.SkillAgent))]
public class Action_UseSkill : UnitActionTask {
	protected Unit unit;
	public BBGameObjectList skillTargetList = new BBGameObjectList();
	protected override string OnInit()
	{
		base.OnInit();
		unit = agentUnit as Unit;
		return null;
	}

	protected override void OnExecute() {
		if(unit == null || !unit.canUseSkill || skillTargetList.value == null)
		{
			EndAction(false);
			return;
		}
		unit.UseDefaultSkill(skillTargetList.value);
	}
	
	protected override void OnUpdate()
	{
		if(!unit.isUsingSkill)
		{
			EndAction();
			return;
		}
	}

	protected override void OnStop ()
	{
		if(unit && unit.isUsingSkill)
		{
			unit.StopSkill();
		}
	}
}
