/*
 * NearestWayPoint chooses the check: reachWayPoint when it is set, reachTarget otherwise. Both are
 * asked of the MovePath agent on each evaluation.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	/// <summary>
	/// 是否接近终点 或者 接近最近的一个路径点
	/// </summary>
	[AgentType(typeof (MovePath))]
	[Category("MovePath")]
	[Name("check reach target")]
	public class CheckReachTarget : ConditionTask
	{
		private MovePath m_movePath;
		public bool NearestWayPoint;

		protected override bool OnCheck()
		{
			if (NearestWayPoint)
			{
				return m_movePath.reachWayPoint();
			}
			else
			{
				return m_movePath.reachTarget();
			}
		}

		protected override string OnInit()
		{
			m_movePath = agent as MovePath;
			return null;
		}
	}
}
