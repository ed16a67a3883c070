/*
 * Declares two behaviour-tree actions: a skill-state action with no members, and a team action
 * that regroups the agent team by GroupDistance and fails when no team is assigned.
 */
using UnityEngine;
using valriren;
using Pathfinding;

using NodeCanvas;
using NodeCanvas.BehaviourTrees;


using NodeCanvas.Variables;
using NodeCanvas.Tasks.CustomAction;

[Category("#Siege.Skill")]
[Name("Set Skill State")]
public class Action_SetSkillState : ActionTask
{
}

[Category("#Siege.Team")]
[Name("Reset Team")]
public class Action_TeamReset : AITeamActionTask
{
    /// <summary>
    /// Distance handed to ResetGroup; 800 by default.
    /// </summary>
    public float GroupDistance = 800f;

    protected override string info
    {
        get { return "Reset Team"; }
    }

    protected override void OnExecute()
    {
        bool success = false;
        if (agentTeam != null)
        {
            success = true;
            agentTeam.ResetGroup(GroupDistance);
        }

        EndAction(success);
    }
}//Action_TeamReset
