// Stand-in for A* Pathfinding's local avoidance (Pathfinding.RVO): on each logical frame the simulator moves its agents in the XZ plane at their desired velocities, capped at their speed, and pushes apart agents that overlap on layers they collide with; obstacles are kept but not avoided. A controller's transform follows its agent, and a transform moved elsewhere moves the agent (a subclass may map between the two spaces).
using System.Collections.Generic;
using Pathfinding.RVO.Sampled;
using UnityEngine;

namespace Pathfinding.RVO
{
    [System.Flags]
    public enum RVOLayer
    {
        DefaultAgent = 1 << 0,
        DefaultObstacle = 1 << 1,
        Layer2 = 1 << 2,
        Layer3 = 1 << 3,
        Layer4 = 1 << 4,
        Layer5 = 1 << 5,
        Layer6 = 1 << 6,
        Layer7 = 1 << 7,
        Layer8 = 1 << 8,
        Layer9 = 1 << 9,
        Layer10 = 1 << 10,
        Layer11 = 1 << 11,
        Layer12 = 1 << 12,
        Layer13 = 1 << 13,
        Layer14 = 1 << 14,
        Layer15 = 1 << 15,
        Layer16 = 1 << 16,
        Layer17 = 1 << 17,
        Layer18 = 1 << 18,
        Layer19 = 1 << 19,
        Layer20 = 1 << 20,
        Layer21 = 1 << 21,
        Layer22 = 1 << 22,
        Layer23 = 1 << 23,
        Layer24 = 1 << 24,
        Layer25 = 1 << 25,
        Layer26 = 1 << 26,
        Layer27 = 1 << 27,
        Layer28 = 1 << 28,
        Layer29 = 1 << 29,
        Layer30 = 1 << 30
    }

    /// <summary>The tree names this type only in an alias.</summary>
    public enum RVOAgentType
    {
    }

    /// <summary>A vertex of an obstacle outline; the tree names this type only in an alias.</summary>
    public class ObstacleVertex
    {
    }

    public class Simulator
    {
        private List<Agent> m_agents = new List<Agent>();
        private Dictionary<int, Vector3[]> m_activeObstacles = new Dictionary<int, Vector3[]>();
        private int m_nextObstacleID;

        public Agent AddAgent(Vector3 position)
        {
            Agent agent = new Agent(position);
            m_agents.Add(agent);
            return agent;
        }

        public void RemoveAgent(Agent agent)
        {
            m_agents.Remove(agent);
        }

        /// <summary>Keeps an obstacle outline and returns its id.</summary>
        public int AddActiveObstacle(Vector3[] vertices)
        {
            int id = m_nextObstacleID++;
            m_activeObstacles[id] = (Vector3[])vertices.Clone();
            return id;
        }

        public void RemoveActiveObstacle(int id)
        {
            m_activeObstacles.Remove(id);
        }

        /// <summary>One step of dt seconds for every agent.</summary>
        public void Update(float dt)
        {
            for (int i = 0; i < m_agents.Count; i++)
            {
                Agent agent = m_agents[i];
                agent.neighbours.Clear();
                Vector3 velocity = Vector3.zero;
                if (!agent.locked)
                {
                    velocity = agent.DesiredVelocity;
                    velocity.y = 0f;
                    if (velocity.magnitude > agent.maxSpeed)
                    {
                        velocity = velocity.normalized * agent.maxSpeed;
                    }
                }
                for (int j = 0; j < m_agents.Count; j++)
                {
                    Agent other = m_agents[j];
                    if (other == agent || (agent.CollidesWith & other.Layer) == 0)
                    {
                        continue;
                    }
                    Vector3 offset = agent.Position - other.Position;
                    offset.y = 0f;
                    float minDistance = agent.radius + other.radius;
                    float distance = offset.magnitude;
                    if (distance >= minDistance + agent.neighbourDist)
                    {
                        continue;
                    }
                    agent.neighbours.Add(other);
                    if (agent.locked || distance >= minDistance || dt <= 0f)
                    {
                        continue;
                    }
                    // Overlapping agents move apart; a locked one stays and the other takes the whole push.
                    Vector3 away = distance > 1e-4f ? offset / distance : new Vector3(1f, 0f, 0f);
                    float share = other.locked ? 1f : 0.5f;
                    velocity += away * ((minDistance - distance) * share / dt);
                }
                agent.Velocity = velocity;
            }
            for (int i = 0; i < m_agents.Count; i++)
            {
                Agent agent = m_agents[i];
                agent.Position += agent.Velocity * dt;
                agent.InterpolatedPosition = agent.Position;
            }
        }
    }

    /// <summary>
    /// Steps on the game's logical frames with PvpTime, so that agents move the same for every
    /// player of a synchronised battle; it takes no sync id, as a plain MonoBehaviour.
    /// </summary>
    public class RVOSimulator : PvpBehaviour
    {
        public float stepScale = 1f;
        public float incompressibility = 1f;
        public float desiredVelocityWeight = 0.1f;
        public int desiredSimulationFPS = 20;
        public bool oversampling;

        private Simulator m_simulator;
        private List<RVOController> m_controllers = new List<RVOController>();

        public RVOSimulator()
        {
            NeedSync = false;
        }

        public Simulator GetSimulator()
        {
            if (m_simulator == null)
            {
                m_simulator = new Simulator();
            }
            return m_simulator;
        }

        internal void AddController(RVOController controller)
        {
            m_controllers.Add(controller);
        }

        internal void RemoveController(RVOController controller)
        {
            m_controllers.Remove(controller);
        }

        /// <summary>The controllers hand their settings to their agents, then the agents move.</summary>
        protected override void RealUpdate()
        {
            for (int i = 0; i < m_controllers.Count; i++)
            {
                m_controllers[i].CopyToAgent();
            }
            GetSimulator().Update(PvpTime.deltaTime);
            for (int i = 0; i < m_controllers.Count; i++)
            {
                m_controllers[i].CopyFromAgent();
            }
        }
    }

    /// <summary>
    /// An agent of the scene's simulator. Its transform follows the agent after each step, and a
    /// transform moved by other code takes the agent with it (Teleport).
    /// </summary>
    public class RVOController : MonoBehaviour
    {
        public float radius = 5;
        public float maxSpeed = 10;
        public RVOLayer layer = RVOLayer.DefaultAgent;
        public RVOLayer collidesWith = (RVOLayer)(-1);
        public bool locked;
        public bool lockWhenNotMoving = true;
        public LayerMask mask = -1;

        protected Agent rvoAgent;
        protected Simulator simulator;
        private RVOSimulator m_rvoSimulator;
        private Vector3 m_desiredVelocity;
        private Vector3 m_lastPosition;

        public Vector3 velocity
        {
            get { return rvoAgent != null ? rvoAgent.Velocity : Vector3.zero; }
        }

        public Vector3 position
        {
            get { return rvoAgent != null ? rvoAgent.InterpolatedPosition : ToAgentSpace(transform.position); }
        }

        public List<Agent> neighbours
        {
            get { return rvoAgent != null ? rvoAgent.neighbours : new List<Agent>(); }
        }

        /// <summary>The velocity the agent should move at from now on.</summary>
        public void Move(Vector3 vel)
        {
            m_desiredVelocity = vel;
        }

        /// <summary>Puts the transform at pos and the agent where that stands.</summary>
        public void Teleport(Vector3 pos)
        {
            transform.position = pos;
            m_lastPosition = transform.position;
            if (rvoAgent != null)
            {
                rvoAgent.Position = ToAgentSpace(pos);
                rvoAgent.InterpolatedPosition = rvoAgent.Position;
            }
        }

        /// <summary>The agent's position for a position of the transform: the same here.</summary>
        protected virtual Vector3 ToAgentSpace(Vector3 pos)
        {
            return pos;
        }

        /// <summary>The transform's position for a position of the agent: the same here.</summary>
        protected virtual Vector3 ToTransformSpace(Vector3 pos)
        {
            return pos;
        }

        protected virtual void OnEnable()
        {
            m_rvoSimulator = FindObjectOfType<RVOSimulator>();
            if (m_rvoSimulator == null)
            {
                Debug.LogError("No RVOSimulator in the scene");
                return;
            }
            simulator = m_rvoSimulator.GetSimulator();
            rvoAgent = simulator.AddAgent(ToAgentSpace(transform.position));
            m_lastPosition = transform.position;
            m_rvoSimulator.AddController(this);
        }

        protected virtual void OnDisable()
        {
            if (m_rvoSimulator != null && rvoAgent != null)
            {
                simulator.RemoveAgent(rvoAgent);
                m_rvoSimulator.RemoveController(this);
            }
            rvoAgent = null;
        }

        /// <summary>Runs before each simulation step.</summary>
        internal void CopyToAgent()
        {
            if (rvoAgent == null)
            {
                return;
            }
            rvoAgent.radius = radius;
            rvoAgent.maxSpeed = maxSpeed;
            rvoAgent.Layer = layer;
            rvoAgent.CollidesWith = collidesWith;
            rvoAgent.locked = locked || (lockWhenNotMoving && m_desiredVelocity.sqrMagnitude < 0.0001f);
            rvoAgent.DesiredVelocity = m_desiredVelocity;
            if (transform.position != m_lastPosition)
            {
                Teleport(transform.position);
            }
        }

        /// <summary>Runs after each simulation step: the transform goes where the agent went.</summary>
        internal void CopyFromAgent()
        {
            if (rvoAgent != null)
            {
                transform.position = ToTransformSpace(rvoAgent.Position);
                m_lastPosition = transform.position;
            }
        }
    }
}

namespace Pathfinding.RVO.Sampled
{
    public class Agent
    {
        public float radius = 5;
        public float maxSpeed = 10;
        /// <summary>Extra distance within which other agents count as neighbours.</summary>
        public float neighbourDist = 10;
        public bool locked;
        public RVOLayer Layer = RVOLayer.DefaultAgent;
        public RVOLayer CollidesWith = (RVOLayer)(-1);
        public Vector3 Position;
        public Vector3 InterpolatedPosition;
        public Vector3 DesiredVelocity;
        public Vector3 Velocity;
        /// <summary>The agents found near this one in the last step.</summary>
        public List<Agent> neighbours = new List<Agent>();

        public Agent(Vector3 position)
        {
            Position = position;
            InterpolatedPosition = position;
        }
    }
}
