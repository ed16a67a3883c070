/*
 * Behaviour tree owner that looks up its Player by playerNumber on first access and caches it;
 * Reset picks up a Blackboard component from the same object.
 */
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren
{
    public class CommanderBehaviorTreeOwner : BehaviourTreeOwner
    {
        protected Player m_playerOwner;
        public PlayerTag playerNumber = PlayerTag.PlayerAI;
        public Player playerOwner
        {
            get
            {

                // A lookup happens only while no player is cached, so changing playerNumber after
                // a successful lookup has no effect.
                if (m_playerOwner == null)
                {
                    m_playerOwner = PlayerManager.GetPlayer(playerNumber);
                }
                return m_playerOwner;
            }
        }

        protected void Reset()
        {
            if (blackboard == null)
            {
                blackboard = gameObject.GetComponent<NodeCanvas.Blackboard>();
            }

        }
    }
}
