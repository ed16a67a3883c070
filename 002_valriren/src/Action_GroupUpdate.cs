/*
 * A behaviour-tree action that runs one Update of its group and succeeds, or fails immediately
 * when m_group is null.
 */
using UnityEngine;
using valriren;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Group")]
[Name("Group Update")]
public class Action_GroupUpdate : AIGroupActionTask
{
    protected override string info
    {
        get { return "Group Update"; }
    }

    protected override void OnExecute()
    {
        bool success = false;
        if (m_group != null)
        {
            success = true;
            m_group.Update();
        }

        EndAction(success);
    }
}//Action_GroupUpdate
