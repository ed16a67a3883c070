/*
 * Defines four NodeCanvas action tasks that turn a unit or move it along a path, and end when the
 * unit reports completion. LookAt gets the agent's unit from UnitManager at init, starts the turn
 * once, then checks the unit on every update. The three MovePath tasks cast the agent to MovePath,
 * call MoveTo on execute, finish once the path is complete, and call StopMoving when interrupted.
 * Two of them also call MoveTo again whenever the mover reports that its target position changed.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;

[Name("LookAt")]
[Category("#Siege.Unit")]
public class Action_LookAt : ActionTask {
	
	protected valriren.BaseUnit unit;
	public BBGameObject target = new BBGameObject();
	public BBGameObjectList targetList = new BBGameObjectList();
	/// <summary>
	/// The editor label prefers the single target's variable name, and uses the list's name only
	/// when the list holds a value.
	/// </summary>
	protected override string info	{
		get{
			if (target!=null && !string.IsNullOrEmpty(target.dataName)) {
				return string.Format("LookAt [{0}]", target.dataName);
			}
			if (targetList!=null && targetList.value!=null) {
				return string.Format("LookAt[{0}]", targetList.dataName);
			}
			return "LookAt Null";
		}
	}

	/// <summary>
	/// Picks the single target when it is set, otherwise the first list entry; e.g. an empty target
	/// and a list [A, B] give A, and an empty list gives null.
	/// </summary>
	protected GameObject lookatTarget {
		get{
			if (target.value!=null) {
				return target.value;
			}
			if (targetList.value!=null && (targetList.value.Count>0)) {
				return targetList.value[0];
			}
			return null;
		}
	}
	
	protected override string OnInit(){
		unit = agent==null ? null : valriren.UnitManager.GetUnit(agent.gameObject);
		return null;
	}
	
	/// <summary>
	/// Without a unit or a target there is nothing to turn toward, so the action ends at once with
	/// success instead of waiting in OnUpdate.
	/// </summary>
	protected override void OnExecute() {
		if (unit != null && lookatTarget != null) {
			unit.LookAt(lookatTarget);
		}else {
			EndAction(true);
		}
	}
	/// <summary>
	/// Checked on every tick after LookAt starts; the action stays running until the unit flags the
	/// turn as done.
	/// </summary>
	protected override void OnUpdate()	{
		if (unit.isLookAtCompleted) {
			EndAction(true);
		}
	}
}

[Name("MovePath")]
[Category("#Siege.Action/MovePath")]
[AgentType(typeof(valriren.MovePath))]
public class Action_MovePath : ActionTask
{
    public BBGameObject m_TargetObj = new BBGameObject();
    public BBVector m_TargetPos = new BBVector();
    private valriren.MovePath m_movePath;

    protected override string OnInit()
    {
        m_movePath = agent as valriren.MovePath;
        return null;
    }

    /// <summary>
    /// Halts the mover when the graph interrupts this task, so the unit does not keep walking after
    /// the node stops.
    /// </summary>
    protected override void OnStop()
    {
        m_movePath.StopMoving();
    }

    protected override void OnExecute()
    {
        m_movePath.MoveTo(m_TargetObj.value, m_TargetPos.value);
    }
    protected override void OnUpdate()
    {
        if (m_movePath.isCompletedPath())
        {
            EndAction(true);
            return;
        }
        // While running, sends a new route whenever the mover detects that its target moved,
        // passing both the object and the position again.
        if (m_movePath.checkTargetPosChange())
        {
            m_movePath.MoveTo(m_TargetObj.value, m_TargetPos.value);
        }
    }
}

[Name("MoveToObj")]
[Category("#Siege.Action/MovePath")]
[AgentType(typeof(valriren.MovePath))]
public class Action_MovePathObj : ActionTask
{
    public BBGameObject m_TargetObj = new BBGameObject();
    private valriren.MovePath m_movePath;

    protected override string info
    {
        get
        {
            if (m_TargetObj.value == null)
            {
                // With no object bound, the $ prefix marks the label as showing the blackboard
                // variable name rather than an object name.
                return string.Format("MoveToObject [${0}]", m_TargetObj.dataName);
            }
            else
            {
                return string.Format("MoveToObject [{0}]", m_TargetObj.value.name);
            }
        }
    }

    protected override string OnInit()
    {
        m_movePath = agent as valriren.MovePath;
        return null;
    }

    protected override void OnStop()
    {
        m_movePath.StopMoving();
    }

    protected override void OnExecute()
    {
        m_movePath.MoveTo(m_TargetObj.value);
    }
    protected override void OnUpdate()
    {
        if (m_movePath.isCompletedPath())
        {
            EndAction(true);
            return;
        }
        if (!m_movePath.checkTargetPosChange()) return;
        m_movePath.MoveTo(m_TargetObj.value);
    }
}


[Name("MoveToPos")]
[Category("#Siege.Action/MovePath")]
[AgentType(typeof(valriren.MovePath))]
public class Action_MovePathPos : ActionTask
{
    public BBVector m_TargetPos = new BBVector();
    private valriren.MovePath m_movePath;

    protected override string info
    {
        get { return string.Format("MoveToPosition [${0}]", m_TargetPos.dataName); }
    }


    protected override string OnInit()
    {
        m_movePath = agent as valriren.MovePath;
        return null;
    }


    protected override void OnStop()
    {
        m_movePath.StopMoving();
    }

    protected override void OnExecute()
    {
        m_movePath.MoveTo(m_TargetPos.value);
    }
    /// <summary>
    /// Unlike the object-following tasks, this one never changes its route; it only waits for the
    /// path to complete.
    /// </summary>
    protected override void OnUpdate()
    {
        if (m_movePath.isCompletedPath())
        {
            EndAction(true);
            return;
        }
    }
}
