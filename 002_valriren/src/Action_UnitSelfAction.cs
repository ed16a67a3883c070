/*
 * Runs an attack or skill behaviour on the agent's unit. OnInit resolves the unit once; OnExecute
 * starts the chosen behaviour. OnUpdate ends the action successfully when the unit is missing,
 * inactive or dead. Attack repeats its behaviour every tick and never ends by itself; Skill ends
 * once the unit stops using a skill. Running starts nothing and runs until interrupted. OnStop
 * halts whatever the type started.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.BehaviourTrees;
using valriren;

[Name("Unit Self Action")]
[Category("#Siege.Unit")]
public class Action_UnitSelfAction : ActionTask
{
    public UnitSelfActionType m_actionType;

    protected Unit unit;

    protected override string info
    {
        get { return "Action_UnitSelfAction " + m_actionType.ToString(); }
    }

    protected override string OnInit()
    {

        // Only a valriren.Unit is kept; for any other unit kind unit stays null and the action
        // does nothing.
        if (unit == null && agent != null && agent.gameObject != null)
        {
            BaseUnit baseUnit = UnitManager.GetUnit(agent.gameObject);
            if (baseUnit is valriren.Unit)
            {
                unit = (valriren.Unit)baseUnit;
            }
        }
        return null;
    }

    protected override void OnExecute()
    {
        if (unit == null)
            return;
        switch (m_actionType)
        {
            case UnitSelfActionType.Attack:
                unit.AttackBehaviour();
                break;
            case UnitSelfActionType.Skill:
                unit.SkillBehaviour();
                break;
        }
    }

    protected override void OnUpdate()
    {
        // A vanished or dead unit counts as success, not failure.
        if (unit == null || unit.gameObject.activeInHierarchy == false || unit.isDead)
        {
            EndAction(true);
            return;
        }

        switch (m_actionType)
        {
            case UnitSelfActionType.Attack:
                unit.AttackBehaviour();
                break;
            case UnitSelfActionType.Skill:
                // The skill was started in OnExecute; the action lasts exactly as long as
                // isUsingSkill stays true.
                if (!unit.isUsingSkill)
                {
                    EndAction(true);
                }
                break;
        }
    }


    protected override void OnStop()
    {
        if (unit == null)
        {
            base.OnStop();
            return;
        }
        switch (m_actionType)
        {
            // Running stops both attack and skill because it does not track which one is active.
            case UnitSelfActionType.Running:
                unit.StopAttack();
                unit.StopSkill();
                break;
            case UnitSelfActionType.Attack:
                unit.StopAttack();
                break;
            case UnitSelfActionType.Skill:
                // StopSkill is skipped once the skill has already finished on its own.
                if (unit.isUsingSkill)
                {
                    unit.StopSkill();
                }
                break;
        }
        base.OnStop();
    }


}
