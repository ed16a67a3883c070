using NodeCanvas;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// An action task that works on the AI area group of its agent unit (m_group).
    /// </summary>
    [Name("")]
    [Category("")]
    public class AIGroupActionTask : ActionTask
    {
        protected Unit agentUnit = null;

        /// <summary>
        /// Read at each use, since units change groups.
        /// </summary>
        protected AIAreaGroup m_group
        {
            get { return agentUnit == null ? null : agentUnit.currentAIGroup; }
        }

        protected override string OnInit()
        {
            agentUnit = agent == null ? null : UnitManager.GetUnit(agent.gameObject) as Unit;
            return null;
        }
    }
}
