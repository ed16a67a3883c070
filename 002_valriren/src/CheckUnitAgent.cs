/*
 * Base condition that resolves the unit to check: with AgentMyself and no unit assigned, OnInit
 * takes the unit on the agent's object.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

[Name("")]
[Category("")]
public class CheckUnitAgent: ConditionTask {

    public CheckUnitAgentType m_type;
    public BaseUnit unit;

    protected override string OnInit()
    {
        if (unit == null && m_type == CheckUnitAgentType.AgentMyself)
        {
            unit = agent != null ? UnitManager.GetUnit(agent.gameObject) : null;
        }

        return null;
    }
}
