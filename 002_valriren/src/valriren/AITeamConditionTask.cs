using NodeCanvas;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// A condition task on the team AI of its agent's Team (m_team, also agentTeam).
    /// </summary>
    [Name("")]
    [Category("")]
    public class AITeamConditionTask : ConditionTask
    {
        protected Team m_agentTeamComponent = null;

        protected AITeam m_team
        {
            get { return m_agentTeamComponent == null ? null : m_agentTeamComponent.AI; }
        }

        protected AITeam agentTeam
        {
            get { return m_team; }
        }

        protected override string OnInit()
        {
            m_agentTeamComponent = agent == null ? null : agent.GetComponent<Team>();
            return null;
        }
    }
}
