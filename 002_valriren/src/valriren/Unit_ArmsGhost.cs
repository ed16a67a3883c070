/*
 * Sets up a flying unit whose skill animation doubles as its walk animation below 20% HP, and
 * whose skill damage is spread evenly across its targets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class Unit_ArmsGhost : Unit
	{
		private string skillAniName = "StrengthenTheAcidRaing";

        public Unit_ArmsGhost()
            : base()
        {
        }

		protected override void InitMask()
		{
			base.InitMask();
			this.SetMask(UnitMask.canFly);
		}

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.AU_Ghost;
			}
		}

		protected bool isLowHp
		{
			get
			{
				return this.battle && this.battle.hpPercent < 0.2f;
			}
		}

		protected override void InitUnitAnimation()
		{
			base.InitUnitAnimation();
			// Maps the skill animation to the clip built from this unit's prefix and skillAniName.
			this.m_animationDict[UnitAnimation.Skill] = string.Format("{0}_{1}_1", this.animationClipPrefix, this.skillAniName);
		}

		public override string GetAnimationClip(UnitAnimation ani)
		{
			if (ani == UnitAnimation.Walk && this.isLowHp)
			{
				// Below 0.2 HP the unit walks using the skill clip.
				ani = UnitAnimation.Skill;
			}
			return base.GetAnimationClip(ani);
		}

		public override float GetSkillDamage(List<GameObject> targetList)
		{
			if (this.battle == null || targetList == null || targetList.Count == 0)
			{
				return 0f;
			}
			// The skill deals 2.5 times finalDamage in total, split evenly. For example, 100 final
			// damage over 4 targets gives 62.5 each. An empty list returns 0 before the division.
			return this.battle.finalDamage * 2.5f / (float)targetList.Count;
		}
	}
}
