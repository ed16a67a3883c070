using System.Collections.Generic;
using Pathfinding.RVO;
using Pathfinding.RVO.Sampled;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The RVO agent of a MovePath. Besides the agent it tells MovePath's states what the agent
    /// touches: a locked agent, an agent of a unit heading for the same target, or an obstacle
    /// (the agent cannot advance although it is asked to).
    /// </summary>
    public class MovePathRVOController : RVOController
    {
        /// <summary>
        /// The controller of every live agent, so a neighbour agent can be traced to its unit.
        /// </summary>
        private static Dictionary<Agent, MovePathRVOController> s_controllers = new Dictionary<Agent, MovePathRVOController>();

        /// <summary>
        /// Below this share of the asked speed the agent counts as blocked.
        /// </summary>
        private const float BLOCKED_SPEED_RATE = 0.1f;

        private MovePath m_movePath;
        private Vector3 m_askedVelocity;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_movePath = GetComponent<MovePath>();
            if (rvoAgent != null)
            {
                s_controllers[rvoAgent] = this;
            }
        }

        protected override void OnDisable()
        {
            if (rvoAgent != null)
            {
                s_controllers.Remove(rvoAgent);
            }
            base.OnDisable();
        }

        /// <summary>
        /// The agent walks the graph's logic space, as MovePath.rvoCenter reads it; the unit
        /// stands in game space.
        /// </summary>
        protected override Vector3 ToAgentSpace(Vector3 pos)
        {
            return AstarUtil.GameToLogicPos(pos);
        }

        /// <summary>
        /// Where the unit stands for the agent's position.
        /// </summary>
        protected override Vector3 ToTransformSpace(Vector3 pos)
        {
            return AstarUtil.LogicToGamePos(pos);
        }

        /// <summary>
        /// The velocity the agent should move at; kept to tell whether the agent is blocked.
        /// </summary>
        public new void Move(Vector3 vel)
        {
            m_askedVelocity = vel;
            base.Move(vel);
        }

        private bool IsTouching(Agent n)
        {
            Vector3 offset = position - n.InterpolatedPosition;
            offset.y = 0f;
            return offset.magnitude <= radius + n.radius;
        }

        /// <summary>
        /// True while a locked (standing) agent overlaps this one.
        /// </summary>
        public bool touchedLockedAgent
        {
            get
            {
                List<Agent> ns = neighbours;
                for (int i = 0; i < ns.Count; i++)
                {
                    if (ns[i].locked && IsTouching(ns[i]))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True while this agent overlaps the agent of a unit that moves to the same target point.
        /// </summary>
        public bool touchedSameID
        {
            get
            {
                if (m_movePath == null || !m_movePath.isMoving)
                {
                    return false;
                }
                List<Agent> ns = neighbours;
                for (int i = 0; i < ns.Count; i++)
                {
                    MovePathRVOController other;
                    if (!IsTouching(ns[i]) || !s_controllers.TryGetValue(ns[i], out other)
                        || other.m_movePath == null || !other.m_movePath.isMoving)
                    {
                        continue;
                    }
                    if (other.m_movePath.m_targetPos == m_movePath.m_targetPos)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True while the agent is asked to move but advances at less than a tenth of that speed
        /// and no locked agent explains it.
        /// </summary>
        public bool touchedObstacle
        {
            get
            {
                if (rvoAgent == null || locked)
                {
                    return false;
                }
                float asked = m_askedVelocity.magnitude;
                if (asked < 0.01f)
                {
                    return false;
                }
                return velocity.magnitude < asked * BLOCKED_SPEED_RATE && !touchedLockedAgent;
            }
        }
    }
}
