/*
 * A behaviour-tree action that calls ResetRole on its group and succeeds, or fails at once when no
 * group (m_group) is assigned.
 */
using UnityEngine;
using valriren;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Group")]
[Name("Reset Group Role")]
public class Action_GroupResetRole : AIGroupActionTask
{
    protected override string info
    {
        get { return "ResetGroupRole"; }
    }

    protected override void OnExecute()
    {
        bool success = false;
        if (m_group != null)
        {
            success = true;
            m_group.ResetRole();
        }

        EndAction(success);
    }
}//Action_GroupResetRole
