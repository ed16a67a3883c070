namespace valriren
{
    /// <summary>
    /// A behaviour that owns a FiniteStateMachine and updates it every frame. Subclasses create
    /// m_fsm (in RealAwake or OnEnable) and drive it through FSM.
    /// </summary>
    public abstract class BaseFSMOwner<TOwner> : PvpBehaviour where TOwner : BaseFSMOwner<TOwner>
    {
        protected FiniteStateMachine<TOwner> m_fsm;

        public FiniteStateMachine<TOwner> FSM
        {
            get { return m_fsm; }
        }

        protected override void RealUpdate()
        {
            if (m_fsm != null)
            {
                m_fsm.Update();
            }
        }
    }
}
