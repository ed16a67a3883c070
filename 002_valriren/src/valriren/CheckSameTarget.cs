/*
 * Returns whatever checkTouchSameTargetCode reports on the MovePath agent, which is cast once at
 * init.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("MovePath")]
	[Name("check same target ")]
	[AgentType(typeof (MovePath))]
	public class CheckSameTarget : ConditionTask
	{
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
			return m_movePath.checkTouchSameTargetCode();
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
