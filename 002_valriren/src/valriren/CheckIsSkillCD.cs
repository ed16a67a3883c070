/*
 * Reports whether the owning BaseSkill is on cooldown. The owner is resolved once in OnInit; if it
 * is missing, OnCheck prints a message and returns false.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

namespace valriren
{
	[Category("#Siege.Skill")]
	[Name("Check Is Skill Cd")]

	public class CheckIsSkillCD : ConditionTask
	{
		protected BaseSkill skill;
		
		protected override string OnInit ()
		{
			skill = ownerSystem as BaseSkill;
			return null;
		}

		protected override bool OnCheck()
		{
			if (skill == null) {
				MonoBehaviour.print(" ConditionTask [CheckIsSkillCD] ,Skill ==null");
				return false;
			}
			return skill.isCD;
		}
	}
}
