/*
 * Runs a unit skill's behaviour tree forever and does nothing when the skill starts.
 */
using UnityEngine;

namespace valriren
{
	public class PassiveSkill : UnitSkill
	{
		protected override void Initialize()
		{
			base.Initialize();
			if ((bool)BT)
			{
				BT.runForever = true;
			}
		}

		protected override void OnSkillStart(Vector3 pos)
		{
		}

		protected override void OnSkillComplete()
		{
			// Completion does not call the base: it clears the in-use flag, stamps the last use
			// time and invokes SkillCompleteCallback when one is set.
			m_isUsing = false;
			m_lastUseTime = PvpTime.time;
			if (SkillCompleteCallback != null)
			{
				SkillCompleteCallback();
			}
		}
	}
}
