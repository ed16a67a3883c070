using NodeCanvas;
using UnityEngine;
using valriren;

/// <summary>
/// An action task whose agent is a unit: agentUnit is the agent's Unit, found in OnInit. It sits
/// in the global namespace beside its tasks, some of which do not import valriren.
/// </summary>
[Name("")]
[Category("")]
public class UnitActionTask : ActionTask
{
    protected Unit agentUnit = null;

    protected override string OnInit()
    {
        // Left null when there is no agent or its unit is not a Unit.
        agentUnit = agent == null ? null : UnitManager.GetUnit(agent.gameObject) as Unit;
        return null;
    }
}
