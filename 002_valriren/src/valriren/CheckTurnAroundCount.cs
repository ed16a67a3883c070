/*
 * Succeeds once the MovePath's turnAroundCount exceeds m_count. With the default 0, it succeeds
 * after the first turn.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Name("check turn around count")]
	[Category("MovePath")]
	[AgentType(typeof (MovePath))]
	public class CheckTurnAroundCount : ConditionTask
	{
		public int m_count = 0;
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
			return m_count < m_movePath.turnAroundCount;
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
