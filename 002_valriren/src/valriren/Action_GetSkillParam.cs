/*
 * Publishes a skill's table parameters to the blackboard under fixed names: Range, Duration,
 * Damage, GuideTime, ShareDamage, Percent1 and Percent2. The numeric range of the skill ID picks
 * the source. Player skills are read from static tables by ID and level; unit skills come from the
 * UnitSkill that owns this task. Level data is written after base data, so its Duration and Damage
 * override the base values.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Skill")]
	[NodeCanvas.Name("读技能配表参数")]
	public class Action_GetSkillParam : ActionTask
	{
		public SkillIDEnum skillID;

		protected override string info
		{
			get
			{
				return string.Format("读技能配表参数 [{0}]", skillID);
			}
		}

		protected override string OnInit()
		{
			return base.OnInit();
		}

		protected bool IsPlayerSkill(SkillIDEnum id)
		{
			// IDs 1 to 100 count as player skills and 101 to 1000 as unit skills. For example, 150
			// is a unit skill, while 0 or 1001 match neither and nothing is written.
			int intId = (int)id;
			return intId > 0 && intId <= 100;
		}

		protected bool IsUnitSkill(SkillIDEnum id)
		{
			int intId = (int)id;
			return intId > 100 && intId <= 1000;
		}

		protected override void OnExecute()
		{
			if (this.blackboard != null)
			{
				if (IsPlayerSkill(skillID))
				{
					SynBBPlayerSkill(skillID);
				}
				else if (IsUnitSkill(skillID))
				{
					SynBBUnitSkill(skillID);
				}
			}
			EndAction();
		}

		protected void SynBBPlayerSkill(SkillIDEnum id)
		{
			PlayerSkillData skillData = PlayerSkillData.Get(id);
			if (skillData == null)
			{
				return;
			}
			// Level 1 is used for anyone other than the local player, and also for the local
			// player when the stored level is 0.
			int skillLevel = 1;
			if (this.agent != null && this.agent.gameObject.IsLocalPlayerObject())
			{
				skillLevel = GameMgr.Data.playerSkillData.GetSkillLevel(id);
				if (skillLevel == 0)
				{
					skillLevel = 1;
				}
			}
			PlayerSkillLevelData skillLevelData = PlayerSkillLevelData.Get(id, skillLevel);

			//发技能配表参数到 BlackBoard
			if (skillData != null)
			{
				this.blackboard.SetDataValue("Range", skillData.Scope);
				this.blackboard.SetDataValue("Duration", skillData.Duration);
				this.blackboard.SetDataValue("Damage", skillData.Damage);
				this.blackboard.SetDataValue("GuideTime", skillData.GuideTime);
				// ShareDamage is true only when DamageType equals 2.
				this.blackboard.SetDataValue("ShareDamage", skillData.DamageType == 2);//共享伤害
			}

			//发技能当前等级的配表参数 到 Blackboard
			if (skillLevelData != null)
			{
				this.blackboard.SetDataValue("Duration", (float)skillLevelData.Duration);
				this.blackboard.SetDataValue("Damage", (float)skillLevelData.Damage);
				// Percentages are stored as whole numbers and scaled to fractions here; for
				// example, 25 becomes 0.25.
				this.blackboard.SetDataValue("Percent1", skillLevelData.Percent1 / 100f);
				this.blackboard.SetDataValue("Percent2", skillLevelData.Percent2 / 100f);
			}
		}

		protected void SynBBUnitSkill(SkillIDEnum id)
		{
			// The ID only selects this branch. The values come from whichever UnitSkill owns this
			// task, not from a lookup by ID.
			UnitSkill unitSkill = this.ownerSystem as UnitSkill;
			if (unitSkill != null)
			{
				UnitSkillData skillData = unitSkill.skillData;
				UnitSkillLevelData skillLevelData = unitSkill.skillLevelData;

				//发技能配表参数到 BlackBoard
				if (skillData != null)
				{
					// Unlike the player branch, no base Duration is written here, so Duration
					// comes only from the level data.
					this.blackboard.SetDataValue("Range", skillData.Scope);
					this.blackboard.SetDataValue("Damage", skillData.Damage);
					this.blackboard.SetDataValue("GuideTime", skillData.GuideTime);
					this.blackboard.SetDataValue("ShareDamage", skillData.DamageType == 2);//共享伤害
				}

				//发技能当前等级的配表参数 到 Blackboard
				if (skillLevelData != null)
				{
					this.blackboard.SetDataValue("Duration", (float)skillLevelData.Duration);
					this.blackboard.SetDataValue("Damage", (float)skillLevelData.Damage);
					this.blackboard.SetDataValue("Percent1", skillLevelData.Percent1 / 100f);
					this.blackboard.SetDataValue("Percent2", skillLevelData.Percent2 / 100f);
				}
			}
		}
	}
}
