/*
 * Chooses targets and actions for a unit whose skill locks onto up to two enemies, and which falls
 * back to a weapon attack or to moving. GetNewSkillTarget keeps the two best-scoring enemies, with
 * a score that peaks where distance is close to skill range. ActionToTargets clears the per-call
 * target lists, then tries the skill, then the weapon, then movement, each step only if the one
 * before found nothing in range. Skill targets are locked through CanSkillLock/LockSkillTargert,
 * and AddEnemySkillTarget admits only Unit enemies within TARGET_MAX_DISTANCE. When the armor buff
 * is added, its duration and hp are set from the skill-level data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class Unit_ArmsCrab : Unit
    {
        public override UnitIDEnum unitID {
			get {
				return UnitIDEnum.UU_Crab;
			}
		}

        protected override List<BaseUnit> GetNewSkillTarget()
        {
            List<BaseUnit> unitList = null;

            GetNearEnemies(1500f);// nearby
            // All three roles share SkillChoose; only Attacker ignores whether an enemy is
            // attacking. Any other role returns null.
            switch (m_teamRole)
            {
                case TeamRole.Attacker:
                    unitList = SkillChoose(m_nearSkillTargets, battle.SkillRange, false);
                    break;

                case TeamRole.Defender:
                    unitList = SkillChoose(m_nearSkillTargets, battle.SkillRange);
                    break;

                case TeamRole.Supporter:
                    unitList = SkillChoose(m_nearSkillTargets, battle.SkillRange);
                    break;
            }
            return unitList;
        }

        /// <summary>
        /// Keeps the two highest-scoring valid enemies in unitList, in no fixed order. nearEnemies
        /// must not list a unit twice, because Dictionary.Add throws on a repeated key.
        /// </summary>
        protected List<BaseUnit> SkillChoose(List<BaseUnit> nearEnemies, float range, bool considerAttacking = true)
        {
            List<BaseUnit> unitList = new List<BaseUnit>();
            Dictionary<BaseUnit, float> targetScoreList = new Dictionary<BaseUnit, float>();
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit t = nearEnemies[i];
                    if (t != null && t.battle != null && IsValidEnemy(t.gameObject))
                    {
                        float distance = Util2D.Distance2DLogic(t.transform.position, transform.position);
                        distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
                        float distanceFactor = range / distance;
                        if (distanceFactor > 1)
                        {
                            distanceFactor = 1 + (1 / distance);
                        }
                        else
                        {
                            distanceFactor /= distance;
                        }

                        float hpFactor = 4000 / Mathf.Clamp(t.battle.hp, 0.01f, float.MaxValue);
                        // Equals 400 when distance equals range and falls off with the square of
                        // the gap. With range 300, a distance of 290 or 310 gives 300, 280 gives
                        // 0, and 250 gives −2100, so enemies 20 or more away from the range edge
                        // score zero or below.
                        float sFactor = 400 - (range - distance) * (range - distance);
                        float score = distanceFactor * hpFactor * sFactor;
                        if (m_curTargets.Contains(t))
                        {
                            score *= 1.2f;
                        }

                        if (considerAttacking && t.isAttacking)
                        {
                            score *= 1.25f;
                        }

                        targetScoreList.Add(t, score);

                        if (unitList.Count < 2)
                        {
                            unitList.Add(t);
                        }
                        else
                        {
                            float score1 = targetScoreList[unitList[0]];
                            float score2 = targetScoreList[unitList[1]];
                            // A new score that beats either kept entry replaces the lower of the
                            // two; on a tie, index 1 is removed. For example, kept scores [5, 8]
                            // with a new 6 become [8, 6].
                            if (score > score1 || score > score2)
                            {
                                if (score1 < score2)
                                {
                                    unitList.RemoveAt(0);
                                }
                                else
                                {
                                    unitList.RemoveAt(1);
                                }

                                unitList.Add(t);
                            }
                        }
                    }

                    // Stops early only once both slots are filled and the scan has passed
                    // m_maxSearchCount.
                    if (unitList.Count >= 2 && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }

            return unitList;
        }

        public override void OnBuffAddToSender(Buff b)
        {
            if (b != null && b.buffID == BuffIdEnum.UU_Crab_Armor)
            {
                Buff_CommonValue value = b as Buff_CommonValue;
                UnitSkillLevelData data = UnitSkillLevelData.Get(UnitIDEnum.UU_Crab, skillLevel);
                if (data != null && value != null)
                {
                    value.lastTime = data.Duration;

                    // Sets the armor's hp to Percent1 percent of full hp; for example, Percent1 20
                    // with fullHp 1500 gives 300.
                    value.buffValue.hp = data.Percent1 * battle.fullHp / 100;
                }
            }
        }

        /// <summary>
        /// Appends enemies whose distance is below range plus both body radii and that can be
        /// skill-locked, and locks each one at the current PvpTime. The loop stops once the list
        /// holds more than three, so from an empty list at most four are added.
        /// </summary>
        protected void GetInRangeTargetsWithoutTaunted(List<BaseUnit> validTargets, float range)
        {
            for (int i = 0; i < validTargets.Count; i++)
            {
                BaseUnit u = validTargets[i];
                float distance = Util2D.Distance2DLogic(u.transform.position, transform.position);
                if (distance < range + u.bodyRadius + bodyRadius)
                {
                    if (u is Unit)
                    {
                        Unit unit = (Unit)u;

                        bool b = unit.CanSkillLock(SkillIDEnum.UnitSkill_Crab, this);
                        if (b)
                        {
                            unit.LockSkillTargert(SkillIDEnum.UnitSkill_Crab, this, PvpTime.time);
                            m_inRangeTargets.Add(u);
                            if (m_inRangeTargets.Count > 3)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }

            // Every target list is rebuilt on each call, so nothing chosen in an earlier call
            // carries over.
            m_validSkillTargets.Clear();
            m_validWeapon0Targets.Clear();
            m_inRangeTargets.Clear();
            m_finalTargets.Clear();
            m_moveTarget = null;

            if (IsDefaultSkillUsable() && !isSilent)// Skill attack
            {
                RefreshEnemySkillTargets();// Refresh skill targets
                if (m_validSkillTargets.Count > 0)
                {
                    GetInRangeTargetsWithoutTaunted(m_validSkillTargets, battle.SkillRange);
                    if (m_inRangeTargets.Count > 0)// There are skill targets in range
                    {
                        m_finalTargets.Clear();

                        // First pick: the in-range target with the highest skill damage factor.
                        // The first one listed wins ties.
                        float maxScore = float.MinValue;
                        GameObject go = m_inRangeTargets[0].gameObject;
                        for (int i = 0; i < m_inRangeTargets.Count; i++)
                        {
                            DamageFactorValue v = DamageFactor.GetFactor(unitID, m_inRangeTargets[i].unitID, DamageFactorWeapon.Skill);
                            float score = 100 * v;
                            if (score > maxScore)
                            {
                                maxScore = score;
                                go = m_inRangeTargets[i].gameObject;
                            }
                        }

                        m_finalTargets.Add(go);

                        if (m_inRangeTargets.Count > 1)
                        {
                            // Second pick: the best remaining target whose GameObject differs from
                            // the first pick.
                            maxScore = float.MinValue;
                            for (int i = 0; i < m_inRangeTargets.Count; i++)
                            {
                                DamageFactorValue v = DamageFactor.GetFactor(unitID, m_inRangeTargets[i].unitID, DamageFactorWeapon.Skill);
                                float score = 100 * v;
                                if (score > maxScore && m_inRangeTargets[i].gameObject != m_finalTargets[0])
                                {
                                    maxScore = score;
                                    go = m_inRangeTargets[i].gameObject;
                                }
                            }

                            m_finalTargets.Add(go);
                        }

                        SkillAction();
                        // skill execute
                    }
                }
            }

            // The weapon is tried only when the skill step left no target in range, so a skill use
            // and a weapon attack never happen in the same call.
            if (canAttack && m_inRangeTargets.Count == 0)// Weapon attack
            {
                RefreshWeapon0Targets();
                if (m_validWeapon0Targets.Count > 0)
                {
                    GetInRangeTargets(m_validWeapon0Targets, battle.attackRange0);
                    if (m_inRangeTargets.Count > 0)
                    {
                        GetFinalInRangeTargets(DamageFactorWeapon.Weapon1);
                        AttackAction(0);
                    }
                    else
                    {
                        // Forgets the stored target when weapon targets exist but none is in
                        // range.
                        m_storeTarget = null;
                    }
                }
            }

            if (m_inRangeTargets.Count == 0)// Move
            {
                // Moves toward skill targets when there are any, and toward weapon targets only
                // otherwise.
                if (m_validSkillTargets.Count > 0)
                {
                    GetMoveTargets(m_validSkillTargets);
                }
                else if (m_validWeapon0Targets.Count > 0)
                {
                    GetMoveTargets(m_validWeapon0Targets);
                }
            }
        }

        protected override void AddEnemySkillTarget(BaseUnit unit) {
			// Accepts only enemy Units other than this one that can be targeted, are not already
			// listed, and lie within TARGET_MAX_DISTANCE.
			if (unit != null && unit.gameObject != null && unit != this && unit.canBeTargeted && IsValidEnemy (unit.gameObject) && !m_validSkillTargets.Contains (unit) && unit is Unit) {
				float distance = Util2D.Distance2DLogic (unit.transform.position, transform.position);
				if (distance < TARGET_MAX_DISTANCE) {
					m_validSkillTargets.Add (unit);
				}
			}
		}
	}
}
