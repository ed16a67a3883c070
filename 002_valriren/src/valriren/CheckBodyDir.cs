/*
 * Checks the MovePath agent's direction and touch counters. Target mode uses the target counters
 * and around mode uses the around counters. isTouch requires at least one touch and isDoubleTouch
 * requires at least two, and then the result is whether the matching direction count is above
 * zero. CBT_None always fails.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace valriren
{
	[Category("MovePath")]
	[Name("check body dir")]
	[AgentType(typeof (MovePath))]
	public class CheckBodyDir : ConditionTask
	{
		public enum CheckBodyType
		{
			CBT_None,
			CBT_Target,
			CBT_AroundDir,
		}

		private MovePath m_movePath;
		public CheckBodyType m_checkBodyType = CheckBodyType.CBT_Target;
		public bool isDoubleTouch = false;
		public bool isTouch = false;
		
		protected override bool OnCheck()
		{
			return checkTouch();
		}

		protected override string OnInit()
		{
			// Null when the agent is not a MovePath.
			m_movePath = agent as MovePath;
			return null;
		}

		bool checkTouch()
		{
			switch (m_checkBodyType)
			{
				case CheckBodyType.CBT_Target:			
				{
                    if(isTouch && 0 >= m_movePath.m_iTargetTarchCount)
                        return false;
                    // For example, with isDoubleTouch set and a touch count of 1, the check fails
                    // even if the direction count is 3.
                    if(isDoubleTouch && 2 > m_movePath.m_iTargetTarchCount)
                        return false;
                    return (0 < m_movePath.m_iTargetDirCount);
				}

				case CheckBodyType.CBT_AroundDir:
                {
                    if (isTouch && 0 >= m_movePath.m_iAroundTouchCount)
                        return false;
                    if (isDoubleTouch && 2 > m_movePath.m_iAroundTouchCount)
                        return false;
                    return (0 < m_movePath.m_iAroundDirCount);
				}
			}

			// Reached for CBT_None.
			return false;
		}
	}
}
