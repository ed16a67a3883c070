/*
 * Drives a unit that picks ground or air weapons by its target and buffs friends with an armor
 * skill. Weapon index 0 is used for ground units and 1 for flying ones, and it is reset on taunt,
 * on range checks and on attack validation, so the later base logic uses the matching weapon.
 * Ground and air enemies go into separate weapon lists. Friends are only offered as skill targets
 * while combat is under way and only when they lack the armor buff. Skill targets come from the
 * team role, and the armor buff's duration and strength are read from skill-level data when the
 * buff is applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	[DisallowMultipleComponent]
	public class Unit_ArmsDissimilar : Unit
	{
        public Unit_ArmsDissimilar()
            : base()
        {
        }

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.UU_Dissimilar;
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			// Enables teammate searching so the m_teammates and related lists used by NeedBreak
			// and GetNewSkillTarget get filled.
			this.m_searchTeammates = true;
		}

		public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
		{
			base.RaiseUnitEvent(uEvent, sender, eventData);
			if (uEvent == UnitEvent.BeTaunted)
			{
				// A taunting flyer switches to weapon 1 and a ground taunter to weapon 0, so the
				// attack that follows uses the matching weapon.
				this.battle.weaponIdx = ((!sender.isFlyUnit) ? 0 : 1);
			}
		}

		public override bool IsInAttackRange(BaseUnit u)
		{
			this.battle.weaponIdx = ((!u.isFlyUnit) ? 0 : 1);
			return base.IsInAttackRange(u);
		}

		public override bool IsAttackValid()
		{
			bool flag = base.IsAttackValid();
			if (flag)
			{
				// Only the first current target decides the weapon index.
				BaseUnit baseUnit = this.m_curTargets[0];
				if (baseUnit != null)
				{
					this.battle.weaponIdx = ((!baseUnit.isFlyUnit) ? 0 : 1);
				}
			}
			return flag;
		}

		protected override bool NeedBreak()
		{
			bool flag = false;
			// Breaking is only considered in teams of more than 30. For example, 8 unit enemies
			// with at least one friend and one other enemy qualifies, and so do more than 10
			// friends on their own.
			if (this.m_teammates.Count > 30)
			{
				if (this.m_unitEnemis.Count > 7 && this.m_unitFriends.Count > 0 && this.m_otherEnemies.Count > 0)
				{
					flag = true;
				}
				else if (this.m_unitEnemis.Count > 0 && this.m_unitFriends.Count > 7 && this.m_otherEnemies.Count > 0)
				{
					flag = true;
				}
				else if (this.m_unitEnemis.Count > 0 && this.m_unitFriends.Count > 0 && this.m_otherEnemies.Count > 7)
				{
					flag = true;
				}
				else if (this.m_unitFriends.Count > 10)
				{
					flag = true;
				}
			}
			return flag;
		}

		protected override List<BaseUnit> GetNewSkillTarget()
		{
			Unit unit = null;
			// With no enemies nearby no skill target is chosen, and the returned list is empty.
			if (this.m_unitEnemis.Count > 0 || this.m_otherEnemies.Count > 0)
			{
				base.GetNearFriends(1500f);
				switch (this.m_teamRole)
				{
				case TeamRole.Attacker:
					// An Attacker without the armor buff casts it on itself first; once it has the
					// buff, it heals like the other roles.
					if (this.GetBuff(BuffIdEnum.UU_Dissimilar_Armor) == null)
					{
						unit = this;
					}
					else
					{
						unit = this.NormalHealChoose(this.m_nearFriends, this.battle.SkillRange);
					}
					break;
				case TeamRole.Defender:
					unit = this.NormalHealChoose(this.m_nearFriends, this.battle.SkillRange);
					break;
				case TeamRole.Supporter:
					unit = this.NormalHealChoose(this.m_nearFriends, this.battle.SkillRange);
					break;
				}
			}
			List<BaseUnit> list = new List<BaseUnit>();
			if (unit != null)
			{
				list.Add(unit);
			}
			return list;
		}

		public override void OnBuffAddToSender(Buff b)
		{
			if (b != null && b.buffID == BuffIdEnum.UU_Dissimilar_Armor)
			{
				Buff_DissimilarValue buff_DissimilarValue = b as Buff_DissimilarValue;
                UnitSkillLevelData unitSkillLevelData = UnitSkillLevelData.Get(UnitIDEnum.UU_Dissimilar, skillLevel);
                if (buff_DissimilarValue != null && unitSkillLevelData != null)
				{
					buff_DissimilarValue.lastTime = unitSkillLevelData.Duration;
					// Percent1 is a whole percentage, so 25 becomes 0.25.
					buff_DissimilarValue.m_percent = (float)unitSkillLevelData.Percent1 / 100f;
				}
			}
		}

		public override bool SkillActionToForceAttackTarget()
		{
			bool flag = false;
			return flag;
		}

		public override void ActionToTargets()
		{
			if (!base.CheckRefreshTarget())
			{
				return;
			}
			base.GetTargetsAndAction(2, true, false);
		}

		protected override void AddEnemyWeapon0Target(BaseUnit unit)
		{
			// Weapon 0 only takes ground enemies closer than TARGET_MAX_DISTANCE; flyers are
			// filtered out here and go to weapon 1.
			if (unit != null && unit.gameObject != null && unit != this && unit.canBeTargeted && base.IsValidEnemy(unit.gameObject) && !this.m_validWeapon0Targets.Contains(unit) && !unit.isFlyUnit)
			{
				float num = Util2D.Distance2DLogic(unit.transform.position, base.transform.position, false);
				if (num < BaseUnit.TARGET_MAX_DISTANCE)
				{
					this.m_validWeapon0Targets.Add(unit);
				}
			}
		}

		protected override void AddEnemyWeapon1Target(BaseUnit unit)
		{
			if (unit != null && unit.gameObject != null && unit != this && unit.canBeTargeted && base.IsValidEnemy(unit.gameObject) && !this.m_validWeapon1Targets.Contains(unit) && unit.isFlyUnit)
			{
				float num = Util2D.Distance2DLogic(unit.transform.position, base.transform.position, false);
				if (num < BaseUnit.TARGET_MAX_DISTANCE)
				{
					this.m_validWeapon1Targets.Add(unit);
				}
			}
		}

		protected override void AddFriendSkillTarget(BaseUnit unit)
		{
			bool flag = false;
			// Friend targets are accepted only while the unit is in combat, meaning its team has
			// enemies, something has hit it, or an enemy is in sight.
			if (this.m_teamEnemies.Count > 0)
			{
				flag = true;
			}
			if (!flag && this.battle.enemyHitMe != null)
			{
				flag = true;
			}
			if (!flag)
			{
				for (int i = 0; i < this.unitsInSight.Count; i++)
				{
					BaseUnit u = this.unitsInSight[i];
					if (this.IsEnemy(u))
					{
						flag = true;
						break;
					}
				}
			}
			// Friends that already carry the armor buff are skipped so the skill is not cast twice
			// on the same unit.
			if (flag && unit != null && unit.gameObject != null && unit != this && this.IsFriend(unit) && unit.canBeTargeted && unit is Unit && !this.m_validSkillTargets.Contains(unit) && unit.GetBuff(BuffIdEnum.UU_Dissimilar_Armor) == null && unit is Unit)
			{
				float num = Util2D.Distance2DLogic(unit.transform.position, base.transform.position, false);
				if (num < BaseUnit.TARGET_MAX_DISTANCE)
				{
					this.m_validSkillTargets.Add(unit);
				}
			}
		}
	}
}
