using NodeCanvas;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// An action task on the team AI of its agent's Team (agentTeam, also m_team).
    /// </summary>
    [Name("")]
    [Category("")]
    public class AITeamActionTask : ActionTask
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
