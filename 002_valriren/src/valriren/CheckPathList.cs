/*
 * Succeeds only when the agent is a MovePath with a seeker whose IsDone reports true. A
 * non-MovePath agent or a missing seeker fails the check.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using valriren;

namespace valriren
{
	/// <summary>
	/// 检测是否有路径信息，是否需要重新获取
	/// </summary>
	[Name("has move path")]
	[Category("MovePath")]
	[AgentType(typeof (MovePath))]
	public class CheckPathList : ConditionTask
	{
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
            if (m_movePath == null || m_movePath.m_Seeker == null)
                return false;
            else
                return m_movePath.m_Seeker.IsDone();
        }

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
