/*
 * Succeeds only when the agent's RVO controller exists, reports touchedLockedAgent and the
 * MovePath's changeMark is set. A missing controller fails the check.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	/// <summary>
	/// 检测前方是否遇到锁定目标
	/// </summary>
	[Name("check Touched agent ")]
	[AgentType(typeof (MovePath))]
	[Category("MovePath")]
	public class CheckTouchLockedAgent : ConditionTask
	{
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
			if (null == m_movePath.m_RVOController)
				return false;

			if (m_movePath.m_RVOController.touchedLockedAgent && m_movePath.changeMark)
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
