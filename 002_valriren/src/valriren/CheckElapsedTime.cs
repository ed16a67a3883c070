/*
 * Reports a timeout on a MovePath agent when one of its timers exceeds a limit scaled by the
 * current speed. The two timers are time spent close to the move target and time touching the same
 * target.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

namespace valriren
{
	[Category("MovePath")]
	[Name("check move time out ")]
	[Task.AgentType(typeof(MovePath))]

	public class CheckElapsedTime: ConditionTask{

		public enum ElapsedTimeType
		{
			ETY_None,
			ETY_CloseMoveTargetTime,
			ETY_TuchSameTargetTime
		}
		private MovePath m_movePath;
		public float m_fTimeOut;
		public ElapsedTimeType m_elaspedTimeType = ElapsedTimeType.ETY_CloseMoveTargetTime;


		protected override bool OnCheck ()
		{
			float timeout = currentFinalTimeOut();
			switch(m_elaspedTimeType){
				case ElapsedTimeType.ETY_CloseMoveTargetTime:
				// The limit is recomputed on every check, so it follows speed changes while the
				// timer runs.
				return m_movePath.closeToTargetTime > timeout;
				case ElapsedTimeType.ETY_TuchSameTargetTime:
				return m_movePath.tuchSameTargetTime > timeout;
			}
			// ETY_None never times out.
			return false;
		}

		private float currentFinalTimeOut(){
			// Speed is raised to at least 10, and the timeout is divided by (speed/140) squared:
			// at 140 it is unchanged, at 280 it is a quarter, and at 70 it is four times longer.
			float speed = Mathf.Max(10 , m_movePath.finalSpeed );
			return m_fTimeOut / Mathf.Pow(speed / 140.0f , 2);
		}
		
		protected override string OnInit ()
		{
			m_movePath = agent as MovePath;
			// Keeps the timeout at 0.01 or more.
			m_fTimeOut = Mathf.Max(0.01f,m_fTimeOut);
			return null;
		}

	}
}
