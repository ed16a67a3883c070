/*
 * Per-state singletons for the MovePath state machine owned by a MovePathFsmOwner. Each state
 * accesses its state singleton through Instance from StateMovePathBase. The enter and update
 * methods forward to owner.m_movePath with PvpTime.deltaTime. Each changeState override tests a
 * condition, switches owner.FSM with ChangeState and returns true, or returns false to stay.
 * StateAny holds only the shared exit: on reaching the target or completing the path, a unit goes
 * to sky idle or ground idle depending on isSkyUnit. StateSkyMove has no changeState of its own.
 */
using UnityEngine;

namespace valriren.move
{
    public class StateMoveDirect : StateMovePathBase<StateMoveDirect> {
        public override void MovePathEnter(MovePathFsmOwner owner) {
            owner.m_movePath.updateTargetDistance();
            owner.m_movePath.updatePathDistance();
            owner.m_movePath.updateDirectTargetMove(PvpTime.deltaTime);
        }
        public override void MovePathUpdate(MovePathFsmOwner owner) {
            owner.m_movePath.updateTargetDistance();
            owner.m_movePath.updatePathDistance();
            owner.m_movePath.updateDirectTargetMove(PvpTime.deltaTime);
            owner.m_movePath.checkMoveState(PvpTime.deltaTime);
        }
        protected override bool changeState(MovePathFsmOwner owner) {
            // When the seeker is done, the direct move hands over to path following.
            if (owner.m_movePath.m_Seeker.IsDone()) {
                owner.FSM.ChangeState(StateMovePath.Instance);
                return true;
            }
            return false;
        }
    }

    public class StateReMove : StateMovePathBase<StateReMove> {
        public override void MovePathEnter(MovePathFsmOwner owner) {
            owner.m_movePath.lastTargetPathTime = owner.m_movePath.currentTargetPathTime();
            owner.m_movePath.moveDir(0, Vector3.zero);
            owner.m_movePath.reMove();
        }
        public override void MovePathUpdate(MovePathFsmOwner owner) {
            owner.m_movePath.checkMoveState(PvpTime.deltaTime);
            if (owner.m_movePath.changeMark) {
                owner.m_movePath.reMove();
            }
        }
        protected override bool changeState(MovePathFsmOwner owner) {
            // Path following resumes only after the seeker is done, and only if the new path time
            // is under 7 or under twice the time recorded on entry. For example, a recorded 5 and
            // a current 9 switches, because 10 > 9. A recorded 3 and a current 9 stays, because 6
            // ≤ 9 and 9 ≥ 7.
            var currentTargetPathTime = owner.m_movePath.currentTargetPathTime();
            if (owner.m_movePath.m_Seeker.IsDone()) {
                if (7 > currentTargetPathTime || owner.m_movePath.lastTargetPathTime * 2 > currentTargetPathTime) {
                    owner.FSM.ChangeState(StateMovePath.Instance);
                    return true;
                }
            }
            return false;
        }
    }


    public class StateSkyIdel : StateMovePathBase<StateSkyIdel> {
        public override void MovePathEnter(MovePathFsmOwner owner) {
            owner.m_movePath.StopMoving();
            owner.m_movePath.checkMoveState(PvpTime.deltaTime);
        }
        public override void MovePathUpdate(MovePathFsmOwner owner) {
            owner.m_movePath.changActivityState(false,PvpTime.deltaTime);
        }
        protected override bool changeState(MovePathFsmOwner owner) {
            // A unit that is not a sky unit moves to ground idle. A sky unit with an unfinished
            // path starts moving.
            if (!owner.m_movePath.isSkyUnit) {
                owner.FSM.ChangeState(StateIdel.Instance);
                return true;
            } else if (!owner.m_movePath.isCompletedPath()) {
                owner.FSM.ChangeState(StateSkyMove.Instance);
                return true;
            }
            return false;
        }
    }
    public class StateSkyMove : StateMovePathBase<StateSkyMove> {
        public override void MovePathEnter(MovePathFsmOwner owner) {
            owner.m_movePath.m_unitBase.RaiseUnitEvent(UnitEvent.MoveStart, owner.m_movePath.m_unitBase);
        }
        public override void MovePathUpdate(MovePathFsmOwner owner) {
            owner.m_movePath.updateSkyTargetDistance();
            owner.m_movePath.updatePathingSky(PvpTime.deltaTime);
            owner.m_movePath.changActivityState(true, PvpTime.deltaTime);
        }
    }

    public class StateTouchSameTarget : StateMovePathBase<StateTouchSameTarget> {
        /// <summary>
        /// This state overrides Enter rather than MovePathEnter to reset the touch timer on entry.
        /// </summary>
        public override void Enter(MovePathFsmOwner owner) {
            owner.m_movePath.tuchSameTargetTime = 0;
        }
        public override void MovePathUpdate(MovePathFsmOwner owner) {
            owner.m_movePath.updateTargetForce();
            owner.m_movePath.updateSameTargetNeighbours();
            owner.m_movePath.updatePathing(PvpTime.deltaTime);
            owner.m_movePath.updatePathDistance();
            // The time accumulates each frame; it is reset on entry to this state.
            owner.m_movePath.tuchSameTargetTime += PvpTime.deltaTime;
        }
        protected override bool changeState(MovePathFsmOwner owner) {
            // Leaves for path following as soon as the touch check fails.
            if (!owner.m_movePath.checkTouchSameTargetCode()) {
                owner.FSM.ChangeState(StateMovePath.Instance);
                return true;
            }
            // The wait before idling falls with the square of speed, and speed is clamped to at
            // least 10. For example, a speed of 140 gives 0.1 seconds, and 280 gives 0.025.
            var speed = Mathf.Max(10, owner.m_movePath.finalSpeed);
            var time = 0.1f / Mathf.Pow(speed / 140, 2);
            if (owner.m_movePath.tuchSameTargetTime > time) {
                owner.FSM.ChangeState(StateIdel.Instance);
                return true;
            }
            return false;
        }
    }


    public class StateAny : StateMovePathBase<StateAny> {
        protected override bool changeState(MovePathFsmOwner owner) {
            // Either reaching the target or completing the path is enough to stop.
            if (owner.m_movePath.reachTarget()|| owner.m_movePath.isCompletedPath()) {
                if (owner.m_movePath.isSkyUnit) {
                    owner.FSM.ChangeState(StateSkyIdel.Instance);
                } else {
                    owner.FSM.ChangeState(StateIdel.Instance);
                }
                return true;
            }
            return false;
        }
    }

}
