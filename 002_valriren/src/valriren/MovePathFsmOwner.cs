/*
 * Builds the movement state machine for a MovePath object on awake. A global StateAny state runs
 * alongside a starting idle state, chosen by whether the path belongs to a sky unit.
 */
namespace valriren
{
    using valriren.move;

    public class MovePathFsmOwner : BaseFSMOwner<MovePathFsmOwner>
    {
        public MovePath m_movePath;

        protected override void RealAwake()
        {
            m_movePath = GetComponent<MovePath>();

            m_fsm = new FiniteStateMachine<MovePathFsmOwner>(this);
            FSM.SetGlobalStateState(StateMovePathBase<StateAny>.Instance);
            FSM.SetCurrentState(getCurrentState());
        }

        private State<MovePathFsmOwner> getCurrentState()
        {
            // Depends on the MovePath component fetched in RealAwake just before this call.
            if (m_movePath.isSkyUnit)
            {
                return StateMovePathBase<StateSkyIdel>.Instance;
            }
            else
            {
                return StateMovePathBase<StateIdel>.Instance;
            }
        }

        protected override void RealUpdate()
        {
            base.RealUpdate();
        }
    }
}
