/*
 * Asks the cached MovePath agent on each check whether isCompletedPath reports true. The agent is
 * cast once at init.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using valriren;
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// 检测移动到路径终点或单位
	/// </summary>
	[AgentType(typeof (MovePath))]
	[Category("MovePath")]
	[Name("is completed path")]
	public class CheckMovePathCompleted : ConditionTask
	{
		private MovePath m_movePath;

		protected override bool OnCheck()
		{
			return m_movePath.isCompletedPath();
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
