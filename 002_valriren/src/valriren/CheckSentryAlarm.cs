/*
 * Unit condition for Unit_Agitator agents that answers one of three questions: is the sentry at
 * its spawn, is it in the given sentry state, or does it need to patrol. Each check also copies
 * the unit's move-to target into moveToObj.
 */
using System;
using NodeCanvas;
using valriren;
using UnityEngine;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Unit")]
	[NodeCanvas.Name("Check SentryAlarm")]
	public class CheckSentryAlarm:UnitConditionTask
	{
		public CheckSentryType checkType;
		public SentryStateType checkState;
		protected Unit_Agitator unit;
		public NodeCanvas.Variables.BBGameObject moveToObj = new NodeCanvas.Variables.BBGameObject();
		public NodeCanvas.Variables.BBVector moveToPos = new NodeCanvas.Variables.BBVector();
		public NodeCanvas.Variables.BBVector spawnPos = new NodeCanvas.Variables.BBVector();

		protected override string OnInit()
		{
			// Resolved once at init. Agents that are not Unit_Agitator leave unit null, and every
			// check returns false.
			if (unit == null && agent != null && agent.gameObject != null)
			{
				var temp = valriren.UnitManager.GetUnit (agent.gameObject);
				if (temp is Unit_Agitator)
				{
					unit = (Unit_Agitator)temp;
					// Records the unit's position at init time as its spawn point.
					spawnPos.value = unit.transform.position;
				}
			}
			return null;
		}

		protected override string info
		{
			get	{
				return string.Format ("Type = {0}\nState = {1}", checkType, checkState);
			}
		}
		
		protected override bool OnCheck()
		{
			if (unit != null) 
			{
				moveToObj.value = unit.GetMoveToTarget ();
				if (checkType == CheckSentryType.AtSpawn)
					return unit.m_atSpawn;
				else if (checkType == CheckSentryType.SentryState)
					return checkState == unit.GetSentryState();
				else if (checkType == CheckSentryType.NeedPatrol)
					return unit.Patrol;
			}

			return false;
		}
	}
}
