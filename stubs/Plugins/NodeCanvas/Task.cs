// Stand-in for NodeCanvas's tasks (Task, ActionTask, ConditionTask): a task gets its agent and blackboard from the graph that ticks it and runs OnInit/OnExecute/OnUpdate/OnCheck/OnStop as NodeCanvas does.
using System;
using System.Reflection;
using NodeCanvas.Variables;
using UnityEngine;

namespace NodeCanvas
{
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2,
        Resting = 3,
        Error = 4
    }

    /// <summary>
    /// What runs tasks: a graph gives them its agent and blackboard.
    /// </summary>
    public interface ITaskSystem
    {
        Component agent { get; }
        Blackboard blackboard { get; }
    }

    public abstract class Task : MonoBehaviour
    {
        public class AgentTypeAttribute : NodeCanvas.AgentTypeAttribute
        {
            public AgentTypeAttribute(Type type) : base(type)
            {
            }
        }

        public class EventListenerAttribute : NodeCanvas.EventListenerAttribute
        {
            public EventListenerAttribute(params string[] messages) : base(messages)
            {
            }
        }

        private Component m_agent;
        private Blackboard m_blackboard;
        private ITaskSystem m_ownerSystem;
        private bool m_awoken;
        private bool m_inited;

        public Component agent
        {
            get { return m_agent; }
        }

        public Blackboard blackboard
        {
            get { return m_blackboard; }
        }

        /// <summary>The graph (or other system) that runs this task.</summary>
        public ITaskSystem ownerSystem
        {
            get { return m_ownerSystem; }
        }

        /// <summary>
        /// True when the owning graph runs locally (not in the synchronised simulation).
        /// </summary>
        protected bool IsLocal
        {
            get
            {
                Graph graph = m_ownerSystem as Graph;
                return graph != null && graph._local;
            }
        }

        /// <summary>
        /// Seconds of the clock that the task's graph runs on: Unity's for a local graph, the
        /// synchronised simulation's (PvpTime) otherwise.
        /// </summary>
        protected float graphTime
        {
            get { return IsLocal ? Time.time : PvpTime.time; }
        }

        /// <summary>The frame count of the same clock.</summary>
        protected int graphFrameCount
        {
            get { return IsLocal ? Time.frameCount : PvpTime.frameCount; }
        }

        /// <summary>The component type from the AgentType attribute, or null.</summary>
        public Type agentType
        {
            get
            {
                NodeCanvas.AgentTypeAttribute[] attributes = (NodeCanvas.AgentTypeAttribute[])GetType().GetCustomAttributes(typeof(NodeCanvas.AgentTypeAttribute), true);
                return attributes.Length > 0 ? attributes[0].type : null;
            }
        }

        protected virtual string info
        {
            get { return GetType().Name; }
        }

        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// Runs when the task gets a new agent; a returned text is an error that keeps the task
        /// from running.
        /// </summary>
        protected virtual string OnInit()
        {
            return null;
        }

        /// <summary>
        /// Gives the task its owner, agent and blackboard; OnAwake runs the first time and OnInit
        /// whenever the agent changes. False when the agent lacks the AgentType component or
        /// OnInit reports an error.
        /// </summary>
        public bool Set(Component newAgent, Blackboard newBlackboard, ITaskSystem owner)
        {
            m_ownerSystem = owner;
            if (newBlackboard != m_blackboard || !m_inited)
            {
                m_blackboard = newBlackboard;
                BBVariable.SetBlackboardFields(this, newBlackboard);
            }

            Type type = agentType;
            if (type != null && newAgent != null && !type.IsInstanceOfType(newAgent) && typeof(Component).IsAssignableFrom(type))
            {
                newAgent = newAgent.GetComponent(type);
            }
            if (type != null && newAgent == null)
            {
                Debug.LogError(GetType().Name + ": the agent has no " + type.Name);
                return false;
            }

            if (m_inited && newAgent == m_agent)
            {
                return true;
            }

            m_agent = newAgent;
            if (!m_awoken)
            {
                m_awoken = true;
                OnAwake();
            }
            string error = OnInit();
            if (error != null)
            {
                Debug.LogError(GetType().Name + ": " + error);
                return false;
            }
            m_inited = true;
            return true;
        }

        /// <summary>
        /// Calls the method named eventName with the argument when this task listens to that event.
        /// </summary>
        public void ReceiveEvent(string eventName, object argument)
        {
            NodeCanvas.EventListenerAttribute[] attributes = (NodeCanvas.EventListenerAttribute[])GetType().GetCustomAttributes(typeof(NodeCanvas.EventListenerAttribute), true);
            for (int i = 0; i < attributes.Length; i++)
            {
                if (Array.IndexOf(attributes[i].messages, eventName) < 0)
                {
                    continue;
                }
                MethodInfo method = GetType().GetMethod(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { argument });
                }
                return;
            }
        }
    }

    public abstract class ActionTask : Task
    {
        private bool m_isRunning;
        private bool m_isPaused;
        private float m_startTime;
        private Status m_status = Status.Resting;

        public bool isRunning
        {
            get { return m_isRunning; }
        }

        public bool isPaused
        {
            get { return m_isPaused; }
        }

        /// <summary>Seconds since the action started.</summary>
        public float elapsedTime
        {
            get { return m_isRunning ? graphTime - m_startTime : 0; }
        }

        /// <summary>
        /// Starts the action (OnExecute) or, when it runs already, updates it (OnUpdate); returns
        /// Running until EndAction gives the result, which is returned once (also when the action
        /// ended between two executions).
        /// </summary>
        public Status ExecuteAction(Component agent, Blackboard blackboard, ITaskSystem owner)
        {
            if (m_isPaused)
            {
                m_isPaused = false;
            }

            if (!m_isRunning)
            {
                if (m_status == Status.Success || m_status == Status.Failure)
                {
                    // Ended since the last tick (by an event or a coroutine): that is the result.
                    return CollectResult();
                }
                if (!Set(agent, blackboard, owner))
                {
                    return Status.Error;
                }
                m_isRunning = true;
                m_status = Status.Running;
                m_startTime = graphTime;
                OnExecute();
            }
            else
            {
                OnUpdate();
            }

            return m_isRunning ? Status.Running : CollectResult();
        }

        /// <summary>The result of the ended action; the next execution starts it again.</summary>
        private Status CollectResult()
        {
            Status result = m_status;
            m_status = Status.Resting;
            return result;
        }

        public void EndAction()
        {
            EndAction(true);
        }

        public void EndAction(bool success)
        {
            if (!m_isRunning)
            {
                return;
            }
            m_isRunning = false;
            m_isPaused = false;
            m_status = success ? Status.Success : Status.Failure;
            OnStop();
        }

        /// <summary>Stops a running action without a result (its node is reset).</summary>
        public void Interrupt()
        {
            if (!m_isRunning)
            {
                m_status = Status.Resting;
                return;
            }
            m_isRunning = false;
            m_isPaused = false;
            m_status = Status.Resting;
            OnStop();
        }

        public void PauseAction()
        {
            if (!m_isRunning || m_isPaused)
            {
                return;
            }
            m_isPaused = true;
            OnPause();
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>Runs when the action ends or is interrupted.</summary>
        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }
    }

    public abstract class ConditionTask : Task
    {
        public bool invert;

        private bool m_yieldValue;
        private int m_yieldFrame = -10;

        /// <summary>
        /// The OnCheck result (inverted when invert is set); a value given to YieldReturn answers
        /// instead during its frame and the next.
        /// </summary>
        public bool CheckCondition(Component agent, Blackboard blackboard, ITaskSystem owner)
        {
            if (!Set(agent, blackboard, owner))
            {
                return false;
            }
            bool result;
            if (graphFrameCount - m_yieldFrame <= 1)
            {
                m_yieldFrame = -10;
                result = m_yieldValue;
            }
            else
            {
                result = OnCheck();
            }
            return invert ? !result : result;
        }

        protected virtual bool OnCheck()
        {
            return true;
        }

        protected void YieldReturn(bool value)
        {
            m_yieldValue = value;
            m_yieldFrame = graphFrameCount;
        }
    }
}

namespace NodeCanvas.Framework
{
    /// <summary>The newer layout's ActionTask: the same task under its newer namespace.</summary>
    public abstract class ActionTask : NodeCanvas.ActionTask
    {
    }

    public abstract class ConditionTask : NodeCanvas.ConditionTask
    {
    }
}
