/*
 * Keeps the agent's unit standing: Stand on execute, StopStand on stop. It never ends by itself
 * while a unit exists.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.BehaviourTrees;

[Category("#Siege.Unit")]
[Name("Unit Stand")]
public class Action_UnitStand : UnitActionTask
{
    protected override string info
    {
        get
        {
            return "Stand";
        }
    }


    protected override void OnExecute()
    {
        if (agentUnit != null)
        {
            agentUnit.Stand();
        }
        else
        {
            // Without a unit there is nothing to hold, so it succeeds at once.
            EndAction(true);
        }
    }

    protected override void OnStop()
    {
        if (agentUnit != null)
        {
            agentUnit.StopStand();
        }
    }
}
