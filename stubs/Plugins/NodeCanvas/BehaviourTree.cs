// Stand-in for NodeCanvas's behaviour trees (BehaviourTree, BehaviourTreeOwner and the BT nodes): the tree ticks its nodes from the prime node down; leaves run their tasks.
using UnityEngine;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTree : Graph
    {
        /// <summary>When off, the tree stops (and calls back) once the root finishes.</summary>
        public bool runForever = true;

        protected override void OnGraphUpdate()
        {
            Tick(agent, blackboard);
        }

        /// <summary>
        /// Runs the tree once from the prime node; a finished root is reset for the next tick, or
        /// stops the tree when runForever is off.
        /// </summary>
        public Status Tick(Component agent, Blackboard blackboard)
        {
            if (primeNode == null)
            {
                StopGraph();
                return Status.Resting;
            }

            Status rootStatus = primeNode.Execute(agent, blackboard);
            if (rootStatus != Status.Running)
            {
                if (runForever)
                {
                    primeNode.ResetNode(true);
                }
                else
                {
                    StopGraph();
                }
            }
            return rootStatus;
        }
    }

    /// <summary>
    /// Runs a behaviour tree with itself as agent while it is enabled.
    /// </summary>
    public class BehaviourTreeOwner : MonoBehaviour
    {
        public BehaviourTree behaviour;
        public Blackboard blackboard;

        public bool isRunning
        {
            get { return behaviour != null && behaviour.isRunning; }
        }

        public bool isPaused
        {
            get { return behaviour != null && behaviour.isPaused; }
        }

        public void StartBehaviour()
        {
            if (behaviour != null)
            {
                behaviour.StartGraph(this, blackboard, null);
            }
        }

        public void StopBehaviour()
        {
            if (behaviour != null)
            {
                behaviour.StopGraph();
            }
        }

        public void PauseBehaviour()
        {
            if (behaviour != null)
            {
                behaviour.PauseGraph();
            }
        }

        protected void OnEnable()
        {
            StartBehaviour();
        }

        protected void OnDisable()
        {
            StopBehaviour();
        }
    }

    public abstract class BTComposite : Node
    {
    }

    /// <summary>Runs its children in order until one fails or runs.</summary>
    public class BTSequencer : BTComposite
    {
        private int m_lastRunningNodeIndex;

        protected override Status OnExecute(Component agent, Blackboard blackboard)
        {
            for (int i = m_lastRunningNodeIndex; i < outConnections.Count; i++)
            {
                status = outConnections[i].Execute(agent, blackboard);
                if (status == Status.Running)
                {
                    m_lastRunningNodeIndex = i;
                    return Status.Running;
                }
                if (status == Status.Failure || status == Status.Error)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        protected override void OnReset()
        {
            m_lastRunningNodeIndex = 0;
        }
    }

    /// <summary>A node with one child.</summary>
    public abstract class BTDecorator : Node
    {
        public Connection decoratedConnection
        {
            get { return outConnections.Count > 0 ? outConnections[0] : null; }
        }
    }

    /// <summary>A leaf that runs an action task: Running until the action ends.</summary>
    public class ActionNode : Node
    {
        public ActionTask action;

        public override Task task
        {
            get { return action; }
        }

        protected override Status OnExecute(Component agent, Blackboard blackboard)
        {
            if (action == null)
            {
                return Status.Resting;
            }
            return action.ExecuteAction(agent, blackboard, graph);
        }

        protected override void OnReset()
        {
            if (action != null)
            {
                action.Interrupt();
            }
        }

        public override void OnGraphPaused()
        {
            if (action != null)
            {
                action.PauseAction();
            }
        }
    }

    /// <summary>A leaf that checks a condition task: Success or Failure.</summary>
    public class ConditionNode : Node
    {
        public ConditionTask condition;

        public override Task task
        {
            get { return condition; }
        }

        protected override Status OnExecute(Component agent, Blackboard blackboard)
        {
            if (condition == null)
            {
                return Status.Resting;
            }
            return condition.CheckCondition(agent, blackboard, graph) ? Status.Success : Status.Failure;
        }
    }
}
