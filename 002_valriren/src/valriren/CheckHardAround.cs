/*
 * With m_checkCount set, succeeds when the MovePath's hard-around count exceeds 4. Otherwise it
 * compares the path length against the count times four agent radii.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[AgentType(typeof(MovePath))]
	[Category("MovePath")]
	[Name("check hard around")]
	public class CheckHardAround : ConditionTask
	{
		private MovePath m_movePath;
		public bool m_checkCount;

		protected override bool OnCheck()
		{
			if (m_checkCount)
			{
				return m_movePath.m_iHardAroundCount > 4;
			}
			else
			{
				// For example, radius 0.5 gives 2 per count; a count of 3 gives 6, so a path of 7
				// succeeds.
				float checkPath = 4*m_movePath.m_RVOController.radius;
				return m_movePath.m_iHardAroundCount*checkPath < m_movePath.m_fHardAroundPath;
			}
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
