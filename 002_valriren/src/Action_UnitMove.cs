/*
 * Moves the agent's unit toward a blackboard object or position as a behaviour-tree action.
 * OnExecute fails when the unit cannot move, succeeds at once when already within body radius, and
 * otherwise arms moveFlag and subscribes to unit events. The first OnUpdate issues the move; later
 * updates finish on completion or reissue it when a replan is requested. While running, a
 * moving-to-new-position event redirects the move to the current command's target. OnStop
 * unsubscribes and halts movement.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.BehaviourTrees;
using valriren;

[Name("Unit Move")]
[Category("#Siege.Unit")]
public class Action_UnitMove : UnitActionTask
{

    public enum MoveTargetType
    {
        Object,
        Position,
    }
    public MoveTargetType targetType = MoveTargetType.Position;
    public BBGameObject moveToObj = new BBGameObject();
    public BBVector moveToPos = new BBVector();

    protected IMove move;
    protected MovePath mp;

    private bool moveFlag = false;

    protected override string info
    {
        get
        {
            if (targetType == MoveTargetType.Object)
            {
                return string.Format("MoveToObject[${0}]", moveToObj.dataName);
            }
            else if (targetType == MoveTargetType.Position)
            {
                return string.Format("MoveToPosition[${0}]",moveToPos.dataName);
            }

            return base.info;
        }

    }

    protected override string OnInit()
    {
        base.OnInit();

        // Null when the unit does not implement IMove, which makes OnExecute fail the action.
        move = agentUnit as IMove;
        mp = agentUnit.move;
        return null;
    }

    protected override void OnExecute()
    {
        if (move == null || !agentUnit.canMove)
        {
            EndAction(false);
            return;
        }

        float sureDis = 3; // 误差，若距离极近的话在地上拖动
        if (agentUnit)
        {
            // The threshold becomes the unit's body radius; with radius 1.5 and a target 1.2 away,
            // the action succeeds without moving.
            sureDis = agentUnit.bodyRadius;
        }

        switch (targetType)
        {
            case MoveTargetType.Object:
                if (Util2D.Distance2DLogic(agentUnit, moveToObj.value) < sureDis)
                {
                    EndAction(true);
                    return;
                }
                break;
            case MoveTargetType.Position:
                if (Util2D.Distance2DLogic(agentUnit, moveToPos.value) < sureDis)
                {
                    EndAction(true);
                    return;
                }
                break;
        }

        // The path request is deferred to the first OnUpdate rather than sent here.
        moveFlag = true;
        // Paired with the removal in OnStop; without it, later events would keep redirecting the
        // unit after this action ends.
        agentUnit.UnitEventCallback += HandleMovePosUpdate;
    }

    protected override void OnUpdate()
    {
        if (moveFlag)
        {
            moveFlag = false;
            Move();
        }
        // Checked in the same tick as the initial Move, so completion is read after the request is
        // issued.
        if (move.isMoveCompleted)
        {
            EndAction(true);
        }
        else if (move.needReplanMove)
        {
            // In Position mode a replan uses moveToPos, so it follows any target written back by
            // HandleMovePosUpdate.
            Move();
        }

    }

    protected override void OnStop()
    {
        if (agentUnit)
        {
            agentUnit.UnitEventCallback -= HandleMovePosUpdate;

            // bugfix:2016-11-11 pm ，当响应超出范围的动作时，会在此停止移动
            move.StopMove();
        }
    }

    private void Move()
    {
        if (agentUnit == null)
        {
            return;
        }

        switch (targetType)
        {
            case MoveTargetType.Object:
                move.Move(moveToObj.value);
                break;
            case MoveTargetType.Position:
                move.Move(moveToPos.value);
                break;
        }


    }

    protected void HandleMovePosUpdate(UnitEventInfo info)
    {
        // Only moving-to-new-position events are handled, and only while the unit has a current
        // command.
        if(info.unitEvent == UnitEvent.MovingToNewPos && agentUnit != null && agentUnit.currentCommand != null)
        {
            // bugfix 2017-3-7  指向攻击击新位置
            Vector3 target = Vector3.zero;
            if (agentUnit.currentCommand.commandType == UnitCommandType.MoveAttack)
            {
                UnitCommand_MoveAttack u = agentUnit.currentCommand as UnitCommand_MoveAttack;
                if (u == null)
                {
                    return;
                }

                target = u.moveAttackPos;
            }
            else if (agentUnit.currentCommand.commandType == UnitCommandType.ForceMove)
            {
                UnitCommand_ForceMove u = agentUnit.currentCommand as UnitCommand_ForceMove;
                if (u == null)
                {
                    return;
                }
                target = u.forceMovePos;
            }

            // The zero vector means no target was found, so a target exactly at the origin is also
            // ignored.
            if (target == Vector3.zero)
            {
                return;
            }

            move.Move(target);
            //更新action节点的值，与实际一致
            if (moveToPos != null)
            {
                // Keeps the blackboard position equal to the redirected target so later Move calls
                // in Position mode head there too.
                moveToPos.value = target;
            }

        }
    }

}
