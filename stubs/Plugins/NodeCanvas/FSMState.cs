// Stand-in for NodeCanvas's FSM state node: Init once, Enter when it starts running, Stay while it runs, Exit on reset, Pause when its graph pauses.
using UnityEngine;

namespace NodeCanvas.StateMachines
{
    public abstract class FSMState : Node
    {
        private bool m_inited;

        protected override Status OnExecute(Component agent, Blackboard blackboard)
        {
            if (!m_inited)
            {
                m_inited = true;
                Init();
            }
            if (status != Status.Running)
            {
                Enter();
            }
            else
            {
                Stay();
            }
            return Status.Running;
        }

        protected override void OnReset()
        {
            Exit();
        }

        public override void OnGraphPaused()
        {
            Pause();
        }

        protected virtual void Init()
        {
        }

        protected virtual void Enter()
        {
        }

        protected virtual void Stay()
        {
        }

        protected virtual void Exit()
        {
        }

        protected virtual void Pause()
        {
        }
    }
}
