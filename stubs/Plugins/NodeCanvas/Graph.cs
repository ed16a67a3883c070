// Stand-in for NodeCanvas's Graph, Node and Connection: a graph of node components that its managers (MonoManager, LocalMonoManager) update while it runs; no graph asset is read.
using System;
using System.Collections.Generic;
using NodeCanvas.Variables;
using UnityEngine;

namespace NodeCanvas
{
    public abstract class Graph : MonoBehaviour, ITaskSystem
    {
        private static List<Graph> s_runningGraphs = new List<Graph>();

        /// <summary>
        /// A local graph is updated by LocalMonoManager, the others by MonoManager.
        /// </summary>
        public bool _local;
        public Blackboard blackboard;
        /// <summary>Seconds between updates (on PvpTime, or Unity's time when local); 0 updates on every manager update.</summary>
        public float updateInterval;
        public Node primeNode;

        private Component m_agent;
        private bool m_isRunning;
        private bool m_isPaused;
        private float m_nextUpdateTime;
        private Action m_onFinish;
        private List<Node> m_allNodes = new List<Node>();

        public Component agent
        {
            get { return m_agent; }
            set { m_agent = value; }
        }

        Blackboard ITaskSystem.blackboard
        {
            get { return blackboard; }
        }

        public bool isRunning
        {
            get { return m_isRunning; }
        }

        public bool isPaused
        {
            get { return m_isPaused; }
        }

        protected virtual void Awake()
        {
        }

        public void StartGraph()
        {
            StartGraph(m_agent, blackboard, null);
        }

        public void StartGraph(Action callback)
        {
            StartGraph(m_agent, blackboard, callback);
        }

        public void StartGraph(Component agent)
        {
            StartGraph(agent, blackboard, null);
        }

        public void StartGraph(Component agent, Action callback)
        {
            StartGraph(agent, blackboard, callback);
        }

        /// <summary>
        /// Starts the graph (or resumes it when paused) with the agent (else the one it has, else
        /// its own transform) and the blackboard (else its own); callback runs when it stops.
        /// </summary>
        public void StartGraph(Component agent, Blackboard blackboard, Action callback)
        {
            if (m_isPaused)
            {
                m_isPaused = false;
                m_isRunning = true;
                s_runningGraphs.Add(this);
                return;
            }
            if (m_isRunning)
            {
                return;
            }

            m_agent = agent != null ? agent : (m_agent != null ? m_agent : transform);
            if (blackboard != null)
            {
                this.blackboard = blackboard;
            }
            m_onFinish = callback;
            m_isRunning = true;
            m_nextUpdateTime = 0;
            s_runningGraphs.Add(this);
            for (int i = 0; i < m_allNodes.Count; i++)
            {
                m_allNodes[i].UpdateNodeBBFields(this.blackboard);
                m_allNodes[i].OnGraphStarted();
            }
            OnGraphStarted();
        }

        /// <summary>
        /// Stops the graph, resets its nodes and calls the callback given to StartGraph.
        /// </summary>
        public void StopGraph()
        {
            if (!m_isRunning && !m_isPaused)
            {
                return;
            }
            m_isRunning = false;
            m_isPaused = false;
            s_runningGraphs.Remove(this);
            for (int i = 0; i < m_allNodes.Count; i++)
            {
                m_allNodes[i].ResetNode(false);
                m_allNodes[i].OnGraphStoped();
            }
            OnGraphStoped();

            Action callback = m_onFinish;
            m_onFinish = null;
            if (callback != null)
            {
                callback();
            }
        }

        public void PauseGraph()
        {
            if (!m_isRunning)
            {
                return;
            }
            m_isRunning = false;
            m_isPaused = true;
            s_runningGraphs.Remove(this);
            for (int i = 0; i < m_allNodes.Count; i++)
            {
                m_allNodes[i].OnGraphPaused();
            }
        }

        /// <summary>
        /// Sends an event to the tasks of the graph that listen to "OnCustomEvent".
        /// </summary>
        public void SendEvent(string eventName)
        {
            if (!m_isRunning)
            {
                return;
            }
            for (int i = 0; i < m_allNodes.Count; i++)
            {
                Task task = m_allNodes[i].task;
                if (task != null)
                {
                    task.ReceiveEvent("OnCustomEvent", eventName);
                }
            }
        }

        /// <summary>
        /// Creates a node of type T (a component on a child object of the graph).
        /// </summary>
        public T AddNode<T>() where T : Node
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.parent = transform;
            T node = go.AddComponent<T>();
            node.graph = this;
            m_allNodes.Add(node);
            if (primeNode == null)
            {
                primeNode = node;
            }
            node.Create();
            return node;
        }

        /// <summary>Adds source's next child connection to target.</summary>
        public Connection ConnectNodes(Node source, Node target)
        {
            Connection connection = new Connection(source, target);
            source.outConnections.Add(connection);
            target.inConnections.Add(connection);
            source.OnParentConnected(source.outConnections.Count - 1);
            return connection;
        }

        /// <summary>
        /// One update of the running graphs that are local (or not): each updates at its
        /// interval.
        /// </summary>
        public static void UpdateGraphs(bool local)
        {
            Graph[] graphs = s_runningGraphs.ToArray();
            for (int i = 0; i < graphs.Length; i++)
            {
                Graph graph = graphs[i];
                if (graph == null)
                {
                    s_runningGraphs.Remove(graph);
                    continue;
                }
                float now = local ? Time.time : PvpTime.time;
                if (graph._local != local || !graph.m_isRunning || now < graph.m_nextUpdateTime)
                {
                    continue;
                }
                graph.m_nextUpdateTime = now + graph.updateInterval;
                graph.OnGraphUpdate();
            }
        }

        protected virtual void OnGraphStarted()
        {
        }

        protected virtual void OnGraphUpdate()
        {
        }

        protected virtual void OnGraphStoped()
        {
        }
    }

    /// <summary>A node of a graph; its children are reached through outConnections.</summary>
    public abstract class Node : MonoBehaviour
    {
        public Graph graph;
        public List<Connection> inConnections = new List<Connection>();
        public List<Connection> outConnections = new List<Connection>();

        private Status m_status = Status.Resting;

        public Status status
        {
            get { return m_status; }
            protected set { m_status = value; }
        }

        /// <summary>The node's display name: its Name attribute or its type name.</summary>
        public virtual string name
        {
            get
            {
                NameAttribute[] names = (NameAttribute[])GetType().GetCustomAttributes(typeof(NameAttribute), true);
                return names.Length > 0 ? names[0].name : GetType().Name;
            }
        }

        /// <summary>The task that the node runs, if any.</summary>
        public virtual Task task
        {
            get { return null; }
        }

        public Component graphAgent
        {
            get { return graph != null ? graph.agent : null; }
        }

        public Blackboard graphBlackboard
        {
            get { return graph != null ? graph.blackboard : null; }
        }

        public Status Execute(Component agent, Blackboard blackboard)
        {
            m_status = OnExecute(agent, blackboard);
            return m_status;
        }

        /// <summary>Resets the node (and, when recursively, its children) to Resting.</summary>
        public void ResetNode(bool recursively)
        {
            if (m_status == Status.Resting)
            {
                return;
            }
            m_status = Status.Resting;
            OnReset();
            if (recursively)
            {
                for (int i = 0; i < outConnections.Count; i++)
                {
                    outConnections[i].ResetConnection();
                }
            }
        }

        public void UpdateNodeBBFields(Blackboard blackboard)
        {
            BBVariable.SetBlackboardFields(this, blackboard);
        }

        internal void Create()
        {
            OnCreate();
        }

        protected virtual Status OnExecute(Component agent, Blackboard blackboard)
        {
            return m_status;
        }

        protected virtual void OnReset()
        {
        }

        protected virtual void OnCreate()
        {
        }

        public virtual void OnParentConnected(int connectionIndex)
        {
        }

        public virtual void OnParentDisconnected(int connectionIndex)
        {
        }

        public virtual void OnGraphStarted()
        {
        }

        public virtual void OnGraphStoped()
        {
        }

        public virtual void OnGraphPaused()
        {
        }
    }

    /// <summary>A link from a parent node to a child node.</summary>
    public class Connection
    {
        public Node sourceNode;
        public Node targetNode;
        public bool isActive = true;

        private Status m_status = Status.Resting;

        public Connection(Node sourceNode, Node targetNode)
        {
            this.sourceNode = sourceNode;
            this.targetNode = targetNode;
        }

        /// <summary>Runs the child; an inactive connection rests.</summary>
        public Status Execute(Component agent, Blackboard blackboard)
        {
            if (!isActive)
            {
                return Status.Resting;
            }
            m_status = targetNode.Execute(agent, blackboard);
            return m_status;
        }

        public void ResetConnection()
        {
            if (m_status == Status.Resting)
            {
                return;
            }
            m_status = Status.Resting;
            targetNode.ResetNode(true);
        }
    }
}
