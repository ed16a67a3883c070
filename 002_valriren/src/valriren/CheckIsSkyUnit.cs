/*
 * Reads isSkyUnit once at init and returns that value on every check, so later changes to the flag
 * are not seen.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Name("is sky unit")]
	[AgentType(typeof (MovePath))]
	[Category("MovePath")]
	public class CheckIsSkyUnit : ConditionTask
	{
		private bool result;

		protected override bool OnCheck()
		{
			return result;
		}

		protected override string OnInit()
		{
			MovePath m_movePath = agent as MovePath;
			result = m_movePath.isSkyUnit;
			return null;
		}
	}
}
