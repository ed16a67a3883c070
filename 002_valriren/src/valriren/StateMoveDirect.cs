/*
 * NodeCanvas state-machine states that drive a MovePath component. Each class is given a name and
 * category for the graph editor. In Init, each state caches the MovePath found on the graph
 * agent's GameObject. Enter and Stay then forward to that component with PvpTime.deltaTime, and
 * none of these states calls a state change itself. Four of the seven states end their Stay with
 * checkMoveState. The sky idle state calls it on entry instead.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.StateMachines;

namespace valriren
{
    [Category("MovePath")]
    [Name("idel state")]
    [Icon("")]
    public class StateIdel : FSMState
    {
        private MovePath m_movePath;
        /// <summary>
        /// Init must find a MovePath on the agent, because Enter and Stay use m_movePath without a
        /// null check.
        /// </summary>
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Entering idle stops movement and resets the hard-around counter.
        /// </summary>
        protected override void Enter() {
            m_movePath.StopMovingImp();
            m_movePath.m_iHardAroundCount = 0;
        }
        protected override void Stay() {
            m_movePath.checkMoveState(PvpTime.deltaTime); 
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }

    [Category("MovePath")]
    [Name("move direct state")]
    [Icon("")]
    public class StateMoveDirect : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Enter runs the same three updates as the first part of Stay, so the unit already moves
        /// on the frame it enters.
        /// </summary>
        protected override void Enter() {
            m_movePath.updateTargetDistance();
            m_movePath.updatePathDistance();
            m_movePath.updateDirectTargetMove(PvpTime.deltaTime);
        }
        /// <summary>
        /// Distances are refreshed before the direct move is applied, then checkMoveState runs
        /// last.
        /// </summary>
        protected override void Stay() {
            m_movePath.updateTargetDistance();
            m_movePath.updatePathDistance();
            m_movePath.updateDirectTargetMove(PvpTime.deltaTime);
            m_movePath.checkMoveState(PvpTime.deltaTime);
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }

    [Category("MovePath")]
    [Name("move path state")]
    [Icon("")]
    public class StateMovePath : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Entering this state initialises the around handling once. The pathing, distance and
        /// re-move updates then run every frame.
        /// </summary>
        protected override void Enter() {
            m_movePath.initAround();
        }
        protected override void Stay() {
            m_movePath.updatePathing(PvpTime.deltaTime);
            m_movePath.updatePathDistance();
            m_movePath.updateReMoveState(PvpTime.deltaTime);
            m_movePath.checkMoveState(PvpTime.deltaTime);
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }

    [Category("MovePath")]
    [Name("reMove path state")]
    [Icon("")]
    public class StateReMove : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Records the current target path time before re-moving, so a later check can compare the
        /// new path time with this one. moveDir(0, Vector3.zero) is applied before reMove.
        /// </summary>
        protected override void Enter() {
            m_movePath.lastTargetPathTime = m_movePath.currentTargetPathTime();
            m_movePath.moveDir(0,Vector3.zero);
            m_movePath.reMove();
        }
        protected override void Stay() {
            m_movePath.checkMoveState(PvpTime.deltaTime);
            // Re-moves again on any frame where changeMark is set, not only on entry.
            if (m_movePath.changeMark) {
                m_movePath.reMove();
            }
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }

    [Category("MovePath")]
    [Name("sky idel state")]
    [Icon("")]
    public class StateSkyIdel : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Stops with StopMoving, whereas ground idle uses StopMovingImp. The move state is then
        /// checked once, on entry.
        /// </summary>
        protected override void Enter() {
            m_movePath.StopMoving();
            m_movePath.checkMoveState(PvpTime.deltaTime);
        }
        protected override void Stay() {
            // Passes false each frame, while the sky move state passes true.
            m_movePath.changActivityState(false,PvpTime.deltaTime);
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }
    [Category("MovePath")]
    [Name("sky move state")]
    [Icon("")]
    public class StateSkyMove : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// Raises MoveStart once, on entry, with the unit as the sender.
        /// </summary>
        protected override void Enter() {
            m_movePath.m_unitBase.RaiseUnitEvent(UnitEvent.MoveStart, m_movePath.m_unitBase);
        }
        protected override void Stay() {
            m_movePath.updateSkyTargetDistance();
            m_movePath.updatePathingSky(PvpTime.deltaTime);
            m_movePath.changActivityState(true, PvpTime.deltaTime);
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }

    [Category("MovePath")]
    [Name("touch same target state")]
    [Icon("")]
    public class StateTouchSameTarget : FSMState {
        private MovePath m_movePath;
        protected override void Init() {
            m_movePath = graphAgent.gameObject.GetComponent<MovePath>();
        }
        /// <summary>
        /// The accumulated touch time starts from zero each time the state is entered.
        /// </summary>
        protected override void Enter() {
            m_movePath.tuchSameTargetTime = 0;
        }
        protected override void Stay() {
            m_movePath.updateTargetForce();
            m_movePath.updateSameTargetNeighbours();
            m_movePath.updatePathing(PvpTime.deltaTime);
            m_movePath.updatePathDistance();
            // This timer is added to each frame; it is reset on entry to this state.
            m_movePath.tuchSameTargetTime += PvpTime.deltaTime;
        }
        protected override void Exit() {
        }
        protected override void Pause() {
        }
    }
}
