/*
 * Runs a unit whose skill always targets the unit itself, while its attacks pick one near enemy by
 * a score chosen by team role. ActionToTargets tries the skill first, but only once the team has
 * enemies or something has hit the unit. When the skill is not used or has no target in range,
 * weapon 0 is tried, and if neither has a target in range the unit moves toward the skill or
 * weapon targets. When the Zeal buff it sends is added, its duration and attack-speed bonus are
 * filled in from the skill level data for the current skill level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class Unit_ArmsTrialXmen : Unit
    {
        /// <summary>
        /// The skill target.
        /// </summary>
        private List<BaseUnit> skillTarget = new List<BaseUnit>();

        public Unit_ArmsTrialXmen()
        {
        }

        protected override void OnStart()
        {
            // Fills skillTarget with the unit itself once; GetNewSkillTarget returns this same
            // list instance each time rather than a copy.
            skillTarget.Add(this);
        }

        public override UnitIDEnum unitID
        {
            get { return UnitIDEnum.UU_TrialXmen; }
        }

        protected override List<BaseUnit> GetNewAttackTarget()
        {
            return GetTarget(battle.attackRange);
        }

        protected override List<BaseUnit> GetNewSkillTarget()
        {
            return skillTarget;
        }

        /// <summary>
        /// Gathers enemies within 1500 into m_nearEnemies, then picks by role: Attacker the
        /// weakest, Defender the most damaging, Supporter one that is attacking. Any other role
        /// gets none, and the result holds zero or one entry.
        /// </summary>
        protected List<BaseUnit> GetTarget(float range)
        {
            BaseUnit t = null;
            GetNearEnemies(1500);
            switch (m_teamRole)
            {
                case TeamRole.Attacker:
                    t = AttackChooseMinHP(m_nearEnemies, range);
                    break;
                case TeamRole.Defender:
                    t = AttackChooseMaxDamage(m_nearEnemies, range);
                    break;
                case TeamRole.Supporter:
                    t = AttackChooseAttacking(m_nearEnemies, range);
                    break;
            }
            List<BaseUnit> result = new List<BaseUnit>();
            if (t != null)
            {
                result.Add(t);
            }
            return result;
        }

        protected BaseUnit AttackChooseMinHP(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit chooseTarget = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; ++i)
                {
                    BaseUnit unit = nearEnemies[i];
                    if (unit != null && unit.battle != null && IsValidEnemy(unit.gameObject))
                    {
                        float d = Util2D.Distance2DLogic(unit.transform.position, base.transform.position);
                        d = Mathf.Clamp(d, (float)(0.01f), float.MaxValue);
                        // The distance d is clamped to at least 0.01. If range / d exceeds 1 the
                        // enemy is inside range and the factor is 1 + 1/d, close to 1; otherwise
                        // it is range / d², which is tiny. With range 300, d 150 gives about
                        // 1.0067 and d 600 gives 0.5 / 600 ≈ 0.00083, so any enemy in range
                        // outranks those outside.
                        float rangeFactor = range / d;
                        if (rangeFactor > 1)
                        {
                            rangeFactor = (1 + 1f / d);
                        }
                        else
                        {
                            rangeFactor = rangeFactor / d;
                        }
                        // Weakness term 4000/hp with hp clamped to 0.01: an enemy at 400 hp scores
                        // 10 and one at 800 scores 5, before the range factor and bonuses.
                        float attackingFactor = 4000f / Mathf.Clamp(unit.battle.hp, (float)(0.01f), float.MaxValue);
                        float score = rangeFactor * attackingFactor;
                        // ×1.2 favours keeping a current target.
                        if (m_curTargets.Contains(unit))
                        {
                            score *= 1.2f;
                        }
                        if (unit is Unit)
                        {
                            Unit u = (Unit)unit;
                            // Enemies carrying the Dissimilar Armor buff score 1.25 times higher.
                            Buff b = u.GetBuff(BuffIdEnum.UU_Dissimilar_Armor);
                            if (b != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            chooseTarget = unit;
                        }
                    }
                    // Once a pick exists, the scan stops after index m_maxSearchCount + 1; with no
                    // pick yet it runs through the whole list.
                    if (chooseTarget != null && i > (m_maxSearchCount))
                    {
                        break;
                    }
                }
            }
            return chooseTarget;
        }

        /// <summary>
        /// Same range factor and bonuses as AttackChooseMinHP, weighted by how much threat the
        /// enemy poses instead of its health.
        /// </summary>
        protected BaseUnit AttackChooseMaxDamage(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit chooseTarget = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; ++i)
                {
                    BaseUnit unit = nearEnemies[i];
                    if (unit != null && unit.battle != null && IsValidEnemy(unit.gameObject))
                    {
                        float d = Util2D.Distance2DLogic(unit.transform.position, base.transform.position);
                        d = Mathf.Clamp(d, (float)(0.01f), float.MaxValue);
                        float rangeFac = range / d;
                        if (rangeFac > 1)
                        {
                            rangeFac = (1 + 1f / d);
                        }
                        else
                        {
                            rangeFac = rangeFac / d;
                        }
                        // Threat term is damage plus a tenth of attack range: 50 damage and 200
                        // range give 70.
                        float attackingFactor = (float)(unit.battle.damage + unit.battle.attackRange / 10.0f);
                        float score = rangeFac * attackingFactor;
                        if (m_curTargets.Contains(unit))
                        {
                            score *= 1.2f;
                        }
                        if (unit is Unit)
                        {
                            Unit u = (Unit)unit;
                            Buff b = u.GetBuff(BuffIdEnum.UU_Dissimilar_Armor);
                            if (b != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            chooseTarget = unit;
                        }
                    }
                    if (chooseTarget != null && i > (m_maxSearchCount))
                    {
                        break;
                    }
                }
            }
            return chooseTarget;
        }

        /// <summary>
        /// Same range factor and bonuses, ×1.25 for an enemy that is currently attacking; this
        /// score reads no battle values, so it does not check for a battle component.
        /// </summary>
        protected BaseUnit AttackChooseAttacking(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit chooseTarget = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; ++i)
                {
                    BaseUnit unit = nearEnemies[i];
                    if (unit != null && IsValidEnemy(unit.gameObject))
                    {
                        float d = Util2D.Distance2DLogic(unit.transform.position, base.transform.position);
                        d = Mathf.Clamp(d, (float)(0.01f), float.MaxValue);
                        float distFac = range / d;
                        if (distFac > 1)
                        {
                            distFac = (1 + 1f / d);
                        }
                        else
                        {
                            distFac = distFac / d;
                        }
                        float attackingFactor = unit.isAttacking ? 1.25f : 1;
                        float score = distFac * attackingFactor;
                        if (m_curTargets.Contains(unit))
                        {
                            score *= 1.2f;
                        }
                        if (unit is Unit)
                        {
                            Unit u = (Unit)unit;
                            Buff b = u.GetBuff(BuffIdEnum.UU_Dissimilar_Armor);
                            if (b != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            chooseTarget = unit;
                        }
                    }
                    if (chooseTarget != null && i > (m_maxSearchCount))
                    {
                        break;
                    }
                }
            }
            return chooseTarget;            
        }

        public override void OnBuffAddToSender(Buff b)
        {
            // For Zeal, lastTime becomes the level's Duration and attackSpeedPercent becomes
            // Percent1 / 100, so 30 gives 0.3. Other buffs, a non-Buff_CommonValue instance or
            // missing level data leave the buff untouched.
            if (b != null && b.buffID == BuffIdEnum.UU_TrialXmen_Zeal)
            {
                Buff_CommonValue bcv = b as Buff_CommonValue;
                UnitSkillLevelData sd = UnitSkillLevelData.Get(UnitIDEnum.UU_TrialXmen, skillLevel);
                if (bcv != null && sd != null)
                {
                    bcv.lastTime = sd.Duration;
                    bcv.buffValue.attackSpeedPercent = sd.Percent1 / 100.0f;
                }
            }
        }

        public override bool SkillActionToForceAttackTarget()
        {
            // m_finalTargets is cleared either way; the unit casts on its own gameObject and
            // returns whether the skill was used.
            bool bRet = false;
            m_finalTargets.Clear();
            if (!isSilent && IsDefaultSkillUsable()) // can not use skill while silent
            {
                bRet = true;
                m_finalTargets.Add(gameObject);
                UseDefaultSkill(m_finalTargets);
            }
            return bRet;
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }
            // All target lists and the move target are reset so nothing from the previous pass
            // carries over.
            m_validSkillTargets.Clear();
            m_validWeapon0Targets.Clear();
            m_validWeapon1Targets.Clear();
            m_inRangeTargets.Clear();
            m_finalTargets.Clear();
            m_moveTarget = null;

            bool bHasEnemyOrBeAttacted = false;
            if (m_teamEnemies.Count > 0)
            {
                bHasEnemyOrBeAttacted = true;
            }
            // Being hit counts as combat even when the team has no enemies.
            if (!bHasEnemyOrBeAttacted && battle.enemyHitMe != null)
            {
                bHasEnemyOrBeAttacted = true;
            }

            if (IsDefaultSkillUsable() && !isSilent)
            {
                if (bHasEnemyOrBeAttacted)
                {
                    // The unit itself is the only skill target, so the count check below always
                    // passes.
                    m_validSkillTargets.Add(this);
                    if (m_validSkillTargets.Count > 0)
                    {
                        GetInRangeTargets(m_validSkillTargets, battle.SkillRange);
                        if (m_inRangeTargets.Count > 0)
                        {
                            GetFinalInRangeTargets(DamageFactorWeapon.Skill);
                            SkillAction();
                        }
                        else
                        {
                            // With nothing in range, the stored target is cleared.
                            m_storeTarget = null;
                        }
                    }
                }
            }
            // Weapon 0 is tried only when the skill found nothing in range, so using the skill in
            // this pass suppresses the attack.
            if (canAttack && m_inRangeTargets.Count == 0)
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
                        m_storeTarget = null;
                    }
                }    
            }
            // With nothing in range, the unit moves toward the skill targets first, else the
            // weapon 0 targets; with neither, m_moveTarget stays null from the reset.
            if (m_inRangeTargets.Count == 0)
            {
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
    }
}
