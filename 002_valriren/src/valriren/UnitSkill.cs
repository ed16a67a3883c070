/*
 * Loads a unit skill's cooldown, cast range and level data from tables keyed by its id cast to
 * UnitIDEnum. On start, it lowers each target's expected HP by the level's damage before the base
 * start runs.
 */
using UnityEngine;

namespace valriren
{
	public abstract class UnitSkill : BehaviourTreeSkill
	{
		public UnitSkillData skillData;

		public UnitSkillLevelData skillLevelData;

		protected override void LoadConfig()
		{
			base.LoadConfig();
			skillData = UnitSkillData.Get((UnitIDEnum)id);
			if (skillData == null)
			{
				// Without skill data, cd, castRange and skillLevelData keep their current values.
				return;
			}
			cd = skillData.CD;
			castRange = skillData.Scope;
			skillLevelData = UnitSkillLevelData.Get((UnitIDEnum)id, level);
		}

		protected override void OnSkillStart(Vector3 pos)
		{
			if (m_targetObjList != null && m_targetObjList.Count > 0 && skillLevelData != null && skillLevelData.Damage > 0)
			{
				foreach (GameObject targetObj in m_targetObjList)
				{
					BaseUnit unit = UnitManager.GetUnit(targetObj);
					if ((bool)unit && (bool)unit.battle)
					{
						unit.battle.expectedHp -= skillLevelData.Damage;
					}
				}
			}
			base.OnSkillStart(pos);
		}
	}
}
