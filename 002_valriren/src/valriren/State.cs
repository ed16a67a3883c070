namespace valriren
{
    /// <summary>
    /// One state of a FiniteStateMachine. States are shared singletons, so all per-owner data lives
    /// on the owner that each call receives.
    /// </summary>
    public abstract class State<TOwner>
    {
        /// <summary>
        /// Called once when the machine switches to this state.
        /// </summary>
        public virtual void Enter(TOwner owner)
        {
        }

        /// <summary>
        /// Called on every update of the machine while this state is current (or global).
        /// </summary>
        public virtual void Stay(TOwner owner)
        {
        }

        /// <summary>
        /// Called once when the machine leaves this state.
        /// </summary>
        public virtual void Exit(TOwner owner)
        {
        }
    }
}
