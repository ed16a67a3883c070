/*
 * Succeeds when the current target path time is below m_fMinTime, or below twice the last one.
 * With min 5 and last 4, a time of 7 succeeds and 9 fails.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[AgentType(typeof (MovePath))]
	[Category("MovePath")]
	[Name("check reMove path distance")]
	public class CheckReMovePathTime : ConditionTask
	{
		public float m_fMinTime = 5;
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
			float currTime = m_movePath.currentTargetPathTime();

			if (m_fMinTime > currTime)
			{
				return true;
			}
			if (m_movePath.lastTargetPathTime * 2 > currTime)
			{
				return true;
			}
			return false;
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
