using UnityEngine;

namespace valriren
{
    /// <summary>
    /// A state machine with one current state and an optional global state that runs beside it.
    /// </summary>
    public class FiniteStateMachine<TOwner>
    {
        private TOwner m_owner;
        private State<TOwner> m_currentState;
        private State<TOwner> m_previousState;
        private State<TOwner> m_globalState;
        /// <summary>
        /// The frame (Unity's and PvpTime's) of the last Update, so an owner ticked from two places
        /// still updates once a frame.
        /// </summary>
        private int m_lastUpdateFrame = -1;
        private int m_lastUpdatePvpFrame = -1;

        public FiniteStateMachine(TOwner owner)
        {
            m_owner = owner;
        }

        public State<TOwner> CurrentState()
        {
            return m_currentState;
        }

        public State<TOwner> PreviousState()
        {
            return m_previousState;
        }

        public State<TOwner> GlobalState()
        {
            return m_globalState;
        }

        /// <summary>
        /// Sets the starting state and enters it; the state that was current is not exited.
        /// </summary>
        public void SetCurrentState(State<TOwner> state)
        {
            m_currentState = state;
            if (m_currentState != null)
            {
                m_currentState.Enter(m_owner);
            }
        }

        /// <summary>
        /// Sets the global state, which stays before the current state on every update.
        /// </summary>
        public void SetGlobalStateState(State<TOwner> state)
        {
            if (m_globalState != null)
            {
                m_globalState.Exit(m_owner);
            }
            m_globalState = state;
            if (m_globalState != null)
            {
                m_globalState.Enter(m_owner);
            }
        }

        /// <summary>
        /// Exits the current state and enters the new one. Changing to the state that is already
        /// current does nothing.
        /// </summary>
        public void ChangeState(State<TOwner> newState)
        {
            if (newState == null || newState == m_currentState)
            {
                return;
            }
            m_previousState = m_currentState;
            if (m_currentState != null)
            {
                m_currentState.Exit(m_owner);
            }
            m_currentState = newState;
            m_currentState.Enter(m_owner);
        }

        public void RevertToPreviousState()
        {
            ChangeState(m_previousState);
        }

        public bool IsInState(State<TOwner> state)
        {
            return m_currentState == state;
        }

        public void Update()
        {
            if (m_lastUpdateFrame == Time.frameCount && m_lastUpdatePvpFrame == PvpTime.frameCount)
            {
                return;
            }
            m_lastUpdateFrame = Time.frameCount;
            m_lastUpdatePvpFrame = PvpTime.frameCount;
            if (m_globalState != null)
            {
                m_globalState.Stay(m_owner);
            }
            if (m_currentState != null)
            {
                m_currentState.Stay(m_owner);
            }
        }
    }
}
