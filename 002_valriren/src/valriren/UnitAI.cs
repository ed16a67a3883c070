/*
 * Decides on each frame what a unit should do and expresses it as a state of the unit's finite
 * state machine. UnitAI.Update tries disabling effects (stun, then taunt), then the current
 * command, then free battle, and stops at the first that does not report Failure; if all fail, the
 * unit stands. Move, Attack and UseSkill write their goal into UnitAIData and switch state only
 * when the goal or state differs, so repeated calls for the same goal just report progress. The
 * states read UnitAIData and clear its dirty flag after acting on it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace valriren
{
    /// <summary>
    /// Holds the controlled unit set by Initialize; the other hooks are empty defaults for
    /// subclasses.
    /// </summary>
    public abstract class BaseAI
    {
        protected BaseUnit actor = null;

        public BaseAI()
        {
        }

        public virtual void Initialize(BaseUnit unit)
        {
            actor = unit;
        }

        public virtual void CleanUp()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void HandleUnitEvent(UnitEventInfo eventInfo)
        {
        }
    }//BaseAI

    public class UnitAI : BaseAI
    {
        /// <summary>
        /// Running means the decision is still in progress and counts as handled, just like
        /// Success; only Failure lets Update fall through to the next handler.
        /// </summary>
        public enum ExecuteStatus : int
        {
            Failure = 0,
            Success = 1,
            Running = 2
        }
        /// <summary>
        /// Goal record shared with the FSM states. Setting moveTarget clears movePosition and the
        /// reverse, so at most one move goal is set. Every setter raises dirty, so the current
        /// state re-issues its order on its next Stay.
        /// </summary>
        public class UnitAIData
        {
            protected GameObject m_moveTarget = null;
            protected GameObject m_attackTarget = null;
            protected Vector3 m_movePosition = Vector3.zero;
            protected List<GameObject> m_skillTargets = null;
            protected bool m_dirty = false;

            public GameObject moveTarget
            {
                get { return m_moveTarget; }
                set
                {
                    m_moveTarget = value;
                    m_movePosition = Vector3.zero;
                    m_dirty = true;
                }
            }

            public Vector3 movePosition
            {
                get { return m_movePosition; }
                set
                {
                    m_movePosition = value;
                    m_moveTarget = null;
                    m_dirty = true;
                }
            }

            public GameObject attackTarget
            {
                get { return m_attackTarget; }
                set
                {
                    m_attackTarget = value;
                    m_dirty = true;
                }
            }

            public List<GameObject> skillTargets
            {
                get { return m_skillTargets; }
                set
                {
                    m_skillTargets = value;
                    m_dirty = true;
                }
            }

            public bool dirty
            {
                get { return m_dirty; }
                set { m_dirty = value; }
            }

            /// <summary>
            /// Clears every goal without marking dirty; a goal set afterwards raises dirty through
            /// its setter.
            /// </summary>
            public void Reset()
            {
                m_moveTarget = null;
                m_movePosition = Vector3.zero;
                m_attackTarget = null;
                m_skillTargets = null;
                m_dirty = false;
            }
        }

        protected Unit unit = null;
        protected FiniteStateMachine<UnitAIOwner> fsm = null;
        public UnitAIData data = null;

        public UnitAI()
        {
        }

        /// <summary>
        /// Needs the unit to be a Unit with an aiOwner; the FSM is taken from that owner rather
        /// than created here.
        /// </summary>
        public override void Initialize(BaseUnit bu)
        {
            base.Initialize(bu);
            unit = actor as Unit;
            data = new UnitAIData();
            fsm = unit.aiOwner.FSM;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            data.Reset();
        }

        /// <summary>
        /// Example: a stunned unit makes HandleDisableState return Success, so commands and battle
        /// are skipped that frame. An idle unit with no command, target or move target falls
        /// through all three handlers and enters Stand.
        /// </summary>
        public override void Update()
        {
            if (unit == null)
            {
                return;
            }

            ExecuteStatus status = HandleDisableState();
            if (ExecuteStatus.Failure != status)
            {
                return;
            }

            status = HandleCommand();
            if (ExecuteStatus.Failure != status)
            {
                return;
            }

            status = HandleBattle();
            if (ExecuteStatus.Failure != status)
            {
                return;
            }

            Stand();
        }

        protected ExecuteStatus HandleLostControlState()
        {
            return UnitAI.ExecuteStatus.Success;
        }

        /// <summary>
        /// An active skill with a final target is left alone. Otherwise ActionToTargets lets the
        /// unit pick targets first. Any target, attack or skill then counts as Running, so
        /// attacking outranks moving. Only a unit with neither a target nor a MoveTarget returns
        /// Failure.
        /// </summary>
        protected ExecuteStatus HandleBattle()
        {
            if (unit.isUsingSkill && unit.FinalTarget != null)
            {
                return UnitAI.ExecuteStatus.Success;
            }
            unit.ActionToTargets();

            // Attack
            bool isAttacking = (null != unit.FinalTarget) || unit.isAttacking || unit.isUsingSkill;
            if (isAttacking)
            {
                // this means attacking followed by target moving.
                // Attack status is much more important than moving.
                return ExecuteStatus.Running;

            }

            // Move
            GameObject go = unit.MoveTarget;
            if (go != null)
            {
                return Move(go);
            }
            return ExecuteStatus.Failure;
        }

        /// <summary>
        /// A null or inactive target fails. The same target while already in Attack reports Success
        /// once the unit's attack completes, and Running before that; anything else resets the goal
        /// to this target and enters Attack.
        /// </summary>
        public ExecuteStatus Attack(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return ExecuteStatus.Failure;
            }

            if (data.attackTarget == go && fsm.CurrentState() == UnitAIState_Attack.Instance)
            {
                if (unit.isAttackCompleted)
                {
                    return ExecuteStatus.Success;
                }
                return ExecuteStatus.Running;
            }

            data.Reset();
            data.attackTarget = go;

            SetFsmState(UnitAIState_Attack.Instance);
            return ExecuteStatus.Running;
        }

        /// <summary>
        /// Vector3.zero means no position in UnitAIData, so a request for the origin returns
        /// Failure. The same position while moving reports Success when the move completes,
        /// otherwise Running.
        /// </summary>
        public ExecuteStatus Move(Vector3 pos)
        {
            if (pos == Vector3.zero)
            {
                return ExecuteStatus.Failure;
            }

            if (data.movePosition == pos && fsm.CurrentState() == UnitAIState_Move.Instance)
            {
                if (unit.isMoveCompleted)
                {
                    return ExecuteStatus.Success;
                }
                return ExecuteStatus.Running;
            }

            data.Reset();
            data.movePosition = pos;

            SetFsmState(UnitAIState_Move.Instance);
            return ExecuteStatus.Running;
        }

        /// <summary>
        /// Follows a GameObject instead of a point; it keeps the same goal rules as the position
        /// overload, with the target compared by reference.
        /// </summary>
        public ExecuteStatus Move(GameObject go)
        {
            if (go == null)
            {
                return ExecuteStatus.Failure;
            }

            if (data.moveTarget == go && fsm.CurrentState() == UnitAIState_Move.Instance)
            {
                if (unit.isMoveCompleted)
                {
                    return ExecuteStatus.Success;
                }
                return ExecuteStatus.Running;
            }

            data.Reset();
            data.moveTarget = go;

            SetFsmState(UnitAIState_Move.Instance);
            return ExecuteStatus.Running;
        }

        /// <summary>
        /// A list that is a different object, or differs in count or contents from the stored one,
        /// counts as a new goal. An unchanged goal keeps running while the Skill state is active
        /// and the unit is using a skill; otherwise the goal is replaced and Skill is entered.
        /// </summary>
        public ExecuteStatus UseSkill(List<GameObject> skillTargets)
        {
            if (skillTargets == null)
            {
                return UnitAI.ExecuteStatus.Failure;
            }
            bool dirty = false;
            if (skillTargets != data.skillTargets || skillTargets.Count != data.skillTargets.Count)
            {
                dirty = true;
            }
            else
            {
                for (int i = 0; i < skillTargets.Count; ++i)
                {
                    if (data.skillTargets==null ||(!data.skillTargets.Contains(skillTargets[i])))
                    {
                        dirty = true;
                        break;
                    }
                }
            }

            if (!dirty && fsm.CurrentState() == UnitAIState_Skill.Instance && unit.isUsingSkill)
            {
                return UnitAI.ExecuteStatus.Running;
            }
            data.Reset();
            data.skillTargets = skillTargets;
            // Makes the Skill state call UseDefaultSkill again on its next Stay when the machine
            // is already in Skill.
            data.dirty = true;

            SetFsmState(UnitAIState_Skill.Instance);

            return ExecuteStatus.Running;
        }

        public ExecuteStatus Stand()
        {
            SetFsmState(UnitAIState_Stand.Instance);
            return ExecuteStatus.Running;
        }

        public ExecuteStatus Stun()
        {
            SetFsmState(UnitAIState_Stun.Instance);
            return ExecuteStatus.Running;
        }

        /// <summary>
        /// Skips ChangeState when already in the requested state, so Enter and Exit run only on
        /// real transitions; goal changes within a state travel through the dirty flag instead.
        /// </summary>
        protected void SetFsmState(State<UnitAIOwner> aiState)
        {
            if (fsm.CurrentState() != aiState)
            {
                fsm.ChangeState(aiState);
            }
        }

        /// <summary>
        /// Routes the current command to its handler by type; no command, None, or any type not
        /// listed returns Failure, so Update falls through to free battle.
        /// </summary>
        protected ExecuteStatus HandleCommand()
        {
            UnitCommand cmd = unit.currentCommand;
            if (cmd == null || cmd.commandType == UnitCommandType.None)
            {
                return ExecuteStatus.Failure;
            }
            switch (cmd.commandType)
            {
                case UnitCommandType.MoveAttack:
                    return HandleMoveAttackCommand(cmd);
                case UnitCommandType.ForceMove:
                    return HandleForceMoveCommand(cmd);
                case UnitCommandType.ForceAttack:
                    return HandleForceAttackCommand(cmd);
                case UnitCommandType.AreaDefend:
                    return HandleAreaDefendCommand(cmd);
                case UnitCommandType.FollowProtect:
                    return HandleFollowProtectCommand(cmd);
                case UnitCommandType.Hold:
                    return HandleHoldCommand(cmd);
            }
            return ExecuteStatus.Failure;
        }

        /// <summary>
        /// Fights anything in reach first and moves to the command point only when battle has
        /// nothing to do; reaching the point completes the command.
        /// </summary>
        protected ExecuteStatus HandleMoveAttackCommand(UnitCommand command)
        {
            UnitCommand_MoveAttack cmd = command as UnitCommand_MoveAttack;
            if (cmd == null)
            {
                return ExecuteStatus.Failure;
            }

            ExecuteStatus status = HandleBattle();
            if (ExecuteStatus.Success == status || ExecuteStatus.Running == status)
            {
                return status;
            }

            status = Move(cmd.moveAttackPos);
            if (status == ExecuteStatus.Success)
            {
                unit.CommandComplete();
                // 已经到达了移动点，并且视野范围内已经没有敌人，当前命令执行完毕
                return ExecuteStatus.Success;
            }
            return status;
        }

        /// <summary>
        /// Ignores enemies entirely; only arrival at the point, reported as Success by Move,
        /// completes the command.
        /// </summary>
        protected ExecuteStatus HandleForceMoveCommand(UnitCommand command)
        {
            UnitCommand_ForceMove cmd = command as UnitCommand_ForceMove;
            if (cmd == null)
            {
                return ExecuteStatus.Failure;
            }
            ExecuteStatus status = Move(cmd.forceMovePos);
            if (status == ExecuteStatus.Success)
            {
                unit.CommandComplete();
            }
            return status;
        }

        /// <summary>
        /// An invalid target completes the command with Success. Out of range, the unit walks to
        /// the target. In range, it attacks normally unless SkillActionToForceAttackTarget reports
        /// that a skill handled the target, which stays Running.
        /// </summary>
        protected ExecuteStatus HandleForceAttackCommand(UnitCommand command)
        {
            UnitCommand_ForceAttack cmd = command as UnitCommand_ForceAttack;
            if (cmd == null)
            {
                return ExecuteStatus.Failure;
            }

            GameObject target = cmd.forceAttackTarget;
            if (!unit.IsValidEnemy(target))
            {
                unit.CommandComplete();
                return UnitAI.ExecuteStatus.Success;
            }

            if (!unit.IsInAttackRange(target))
            {
                return Move(target);
            }

            // 是否需要 使用技能
            if (!unit.SkillActionToForceAttackTarget())
            {
                return Attack(target);
            }
            return UnitAI.ExecuteStatus.Running;
        }

        /// <summary>
        /// Behaves like free battle, including moving to the unit's MoveTarget, and stands when
        /// battle returns Failure; the command is never completed here.
        /// </summary>
        protected ExecuteStatus HandleHoldCommand(UnitCommand cmd)
        {
            UnitCommand_Hold hold = cmd as UnitCommand_Hold;
            if (hold == null)
            {
                return ExecuteStatus.Failure;
            }
            ExecuteStatus status = HandleBattle();
            if (ExecuteStatus.Failure != status)
            {
                return status;
            }

            return Stand();
        }

        /// <summary>
        /// Battle comes first. Units whose MemberState is Supporting skip the walk back to the
        /// defend centre and stand where they are; others walk back and stand once Move reports
        /// arrival.
        /// </summary>
        protected ExecuteStatus HandleAreaDefendCommand(UnitCommand cmd)
        {
            UnitCommand_AreaDefend areaDefend = cmd as UnitCommand_AreaDefend;
            if (areaDefend == null)
            {
                return ExecuteStatus.Failure;
            }
			ExecuteStatus status = HandleBattle ();
			if (ExecuteStatus.Failure != status) {
					return status;
			}
            if (unit.MemberState != AIAreaGroup.MemberState.Supporting)
            {
                Vector3 defendPos = areaDefend.defendAreaCenter;
                status = Move(defendPos);
                if (status != ExecuteStatus.Success)
                {
                    return status;
                }
            }

            return Stand();
        }

        /// <summary>
        /// Example: with the protected object 500 away, over the 350 limit, the unit moves to it
        /// and returns that Running status; within 350, or once Move reports Success, it falls back
        /// to battle. A missing or inactive target completes the command.
        /// </summary>
        protected ExecuteStatus HandleFollowProtectCommand(UnitCommand cmd)
        {
            UnitCommand_FollowProtect followCmd = cmd as UnitCommand_FollowProtect;
            if (followCmd == null)
            {
                return ExecuteStatus.Failure;
            }

            if (followCmd.protectTarget == null || !followCmd.protectTarget.activeInHierarchy)
            {
                // 目标消失了，结束当前命令
                unit.CommandComplete();
                return ExecuteStatus.Success;
            }

            float maxDistance = 350.0f;
            float distance = Util2D.Distance2DLogic(unit, followCmd.protectTarget);
            bool needFollow = distance > maxDistance;
            if (needFollow)
            {
                GameObject protecteTarget = followCmd.protectTarget;
                ExecuteStatus followStatus = Move(protecteTarget);
                if (followStatus != ExecuteStatus.Success)
                {
                    return followStatus;
                }
            }

            return HandleBattle();
        }

        /// <summary>
        /// Stun takes priority over taunt; Failure means neither applies and normal control
        /// proceeds.
        /// </summary>
        protected ExecuteStatus HandleDisableState()
        {
            ExecuteStatus status = HandleStun();
            if (status != ExecuteStatus.Failure)
            {
                return status;
            }

            status = HandleTaunt();
            if (status != ExecuteStatus.Failure)
            {
                return status;
            }

            return ExecuteStatus.Failure;
        }

        protected ExecuteStatus HandleStun()
        {
            if (unit.isStunned)
            {
                SetFsmState(UnitAIState_Stun.Instance);
                return ExecuteStatus.Success;
            }
            return ExecuteStatus.Failure;
        }

        /// <summary>
        /// A taunted unit is forced onto its taunter: it moves into range, then attacks. A missing
        /// battle component, a missing taunter or an invalid enemy returns Failure, so the unit
        /// acts normally.
        /// </summary>
        protected ExecuteStatus HandleTaunt()
        {
            if (!unit.isTaunted)
            {
                return ExecuteStatus.Failure;
            }

            if (unit.battle == null || unit.battle.taunter == null)
            {
                return ExecuteStatus.Failure;
            }

            GameObject taunter = unit.battle.taunter;
            if (!unit.IsValidEnemy(taunter))
            {
                return ExecuteStatus.Failure;
            }

            if (!unit.IsInAttackRange(taunter))
            {
                return Move(taunter);
            }
            return Attack(taunter);
        }
    }//UnitAI
}//namespace
