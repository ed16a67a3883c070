/*
 * Runs a healer unit that cannot attack and spends energy on heals. Every update it collects the
 * corpses among units in sight that carry its own Tag. It absorbs each one that is not Large by
 * spawning a pooled absorb effect and removing the corpse, then shows at most one energy-tier
 * effect for its current energy fraction. A heal spawns a pooled heal effect on the target and
 * starts the cooldown, while the energy is deducted later, when a HealRelease event subtracts
 * currentEnergyUse. Skill targets are friends ranked by lost health, default role and whether they
 * are under attack, with the unit itself as a fallback when it is hurt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// One tier of the energy display: effectObject is shown when the energy fraction is above
    /// energyPercent, which is compared as a 0..1 fraction and not as a 0..100 percentage.
    /// </summary>
    [Serializable]
    public class EnergyEffect
    {
        public float energyPercent;
        public GameObject effectObject;
    }

    /////////////// interface
    [DisallowMultipleComponent]
    public class Unit_ArmsTree : Unit
    {
        public float maxEnergy = 1000;
        /// <summary>
        /// Energy can exceed maxEnergy, because RestoreEnergy only floors it at 0; energyPercent
        /// clamps the ratio instead.
        /// </summary>
        public float energy = 0;
        public ArmsTreeObsorbEffect obsorbEffectPrefab;
        public ArmsTreeHealEffect healEffectPrefab;
        /// <summary>
        /// Candidate spots handed out by randomObsorbPoint.
        /// </summary>
        public List<Transform> obsorbPoints = new List<Transform>();   
        /// <summary>
        /// Checked in array order; see UpdateEnergyEffect for why the order matters.
        /// </summary>
        public EnergyEffect[] stateEffects;

        /// <summary>
        /// Subtracted from energy and reset to zero when HealRelease is raised.
        /// </summary>
        protected float currentEnergyUse;
        /// <summary>
        /// Reused buffer that is filled and emptied on each update, so no new list is made per
        /// frame.
        /// </summary>
        protected List<ElementCorpse> corpseList = new List<ElementCorpse>();

        public override UnitIDEnum unitID
        {
            get { return UnitIDEnum.AU_Tree; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_searchTeammates = true;
        }

        /// <summary>
        /// Matches by Tag against the unit's own Tag, so only corpses on its side are collected;
        /// the list passed in is cleared first.
        /// </summary>
        protected void GetNearCorpse(ref List<ElementCorpse> result)
        {
            result.Clear();
            for (int i = 0; i < unitsInSight.Count; ++i)
            {
                ElementCorpse ec = unitsInSight[i] as ElementCorpse;
                if (ec != null && ec.Tag == this.Tag)
                {
                    result.Add(ec);
                }
            }
        }

        protected override void CleanUp()
        {
            // Energy already committed is forgotten and the corpse buffer is emptied, but the
            // stored energy itself is kept.
            base.CleanUp();
            currentEnergyUse = 0;
            corpseList.Clear();
        }

        // override -------------------------------------
        protected override void InitMask()
        {
            // Replaces the attack ability with healing.
            base.InitMask();
            ClearMask(UnitMask.canAttack);
            SetMask(UnitMask.canHeal);
        }

        public override void InitMorph()
        {
            base.InitMorph();
            // Starts closed; GetAnimationClip uses the skill clips only when the state is Opened.
            currentMorphState = UnitMorphState.AU_Tree_Closed;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            GetNearCorpse(ref corpseList);
            // Corpses are collected and absorbed before the energy effect is refreshed in the same
            // update.
            ObsorbCorpse(ref corpseList);

            UpdateEnergyEffect();
        }

        public override string GetAnimationClip(UnitAnimation ani)
        {
            if (ani == UnitAnimation.Stand || ani == UnitAnimation.Walk)
            {
                if (currentMorphState == UnitMorphState.AU_Tree_Opened)
                {
                    // Opened clips are built from id rather than animationClipPrefix, so Stand
                    // gives id followed by "_SkillStand_1".
                    return string.Format("{0}_Skill{1}_1", id, ani);
                }
            }
            
            return base.GetAnimationClip(ani);
        }

        public void ObsorbCorpse(ElementCorpse c)
        {
            if (c == null)
            {
                return;
            }
            if (isCanObsorb(c.unit))
            {
                // The absorb effect is set up with the corpse while the corpse still exists,
                // before RemoveCorpse takes it away.
                CreateObsorbEffect(obsorbEffectPrefab, c);
                c.RemoveCorpse();
            }
        }

        public Transform randomObsorbPoint
        {
            get
            {
                // Falls back to the tree's own transform when no points are configured or the
                // chosen entry is null.
                if (obsorbPoints == null || obsorbPoints.Count == 0)
                {
                    return transform;
                }
                Transform t = obsorbPoints[PseudoRandom.Range(0, obsorbPoints.Count)];
                return (t != null ? t : transform);
            }
        }

        protected void UpdateEnergyEffect()
        {
            if (stateEffects == null || stateEffects.Length == 0)
            {
                return;
            }
            // Only the first entry in array order whose threshold is below the energy fraction is
            // shown, and every later entry is hidden, so tiers should run from highest to lowest.
            // With thresholds 0.8, 0.5 and 0.2 and 600 of 1000 energy (0.6), 0.8 stays off, 0.5
            // turns on and 0.2 is switched off. Entries without an object are skipped.
            bool activedOnce = false;
            foreach (EnergyEffect e in stateEffects)
            {
                if (e.effectObject == null)
                {
                    continue;
                }
                if (activedOnce)
                {
                    e.effectObject.SetActive(false);
                }
                else if (energyPercent > e.energyPercent)
                {
                    e.effectObject.SetActive(true);
                    activedOnce = true;
                }
                else
                {
                    e.effectObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Energy worth of a corpse by size: Large 420, Medium 220, Small 120. A null corpse, a
        /// non-Unit or any other size yields 0.
        /// </summary>
        public float GetCorpseEnergy(ElementCorpse corpse)
        {
            if (corpse == null)
            {
                return 0;
            }
            Unit u = corpse.unit as Unit;
            if (u == null)
            {
                return 0;
            }
            switch (u.sizeType)
            {
                case UnitSize.Large:
                    return 420.0f;
                case UnitSize.Medium:
                    return 220.0f;
                case UnitSize.Small:
                    return 120.0f;
            }
            return 0;
        }

        /// <summary>
        /// Absorbs every corpse in the list and then clears it, so the caller's buffer comes back
        /// empty.
        /// </summary>
        public void ObsorbCorpse(ref List<ElementCorpse> clist)
        {
            for (int i = 0; i < clist.Count; ++i)
            {
                ObsorbCorpse(clist[i]);
            }
            clist.Clear();
        }

        /// <summary>
        /// Only a Unit that is not Large qualifies, so a Large corpse is never absorbed through
        /// this check.
        /// </summary>
        public bool isCanObsorb(BaseUnit u)
        {
            Unit t = u as Unit;
            if (t != null && t.sizeType != UnitSize.Large)
            {
                return true;
            }
            return false;
        }

        public float energyPercent
        {
            get
            {
                // A maxEnergy of 0 reads as full (1); otherwise the ratio is clamped to 0..1.
                return (maxEnergy == 0 ? 1 : Mathf.Clamp01(energy / maxEnergy));
            }
        }

        /// <summary>
        /// A negative amount spends energy, and the total never drops below 0: 100 plus -150 leaves
        /// 0.
        /// </summary>
        public void RestoreEnergy(float e)
        {
            energy += e;
            if (energy < 0)
            {
                energy = 0;
            }
        }

        /// <summary>
        /// Needs energy above 0, a valid heal target that resolves to a Unit, a ready cooldown
        /// (isHealCD true) and a heal prefab. If any of these is missing, the method returns before
        /// the cooldown starts. No energy is taken here.
        /// </summary>
        public override void Heal(GameObject target)
        {
            if (energy <= 0)
            {
                return;
            }
            if (!IsValidHealTarget(target) || !isHealCD || energy <= 0)
            {
                return;
            }
            Unit unitTarget = UnitManager.GetUnit(target) as Unit;
            if (unitTarget == null)
            {
                return;
            }
            if (healEffectPrefab == null)
            {
                return;
            }
            GameObject obj = PoolUtil.InstantiateWithPool(healEffectPrefab.gameObject);
            ArmsTreeHealEffect effect = obj.GetComponent<ArmsTreeHealEffect>();
            // The pooled effect receives both the target and this healer and carries out the heal.
            effect.Heal(unitTarget, this);

            MakeHealCD();
        }

        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            base.RaiseUnitEvent(uEvent, sender, eventData);
            // A heal's energy is paid when it releases: currentEnergyUse is subtracted through
            // RestoreEnergy, floored at 0, then reset.
            if (uEvent == UnitEvent.HealRelease)
            {
                RestoreEnergy(-currentEnergyUse);
                currentEnergyUse = 0;
            }
        }

        protected void CreateObsorbEffect(ArmsTreeObsorbEffect effectPrefab, ElementCorpse corpse)
        {
            if (effectPrefab == null || corpse == null)
            {
                return;
            }
            GameObject obj = PoolUtil.InstantiateWithPool(effectPrefab.gameObject);
            if (obj == null)
            {
                return;
            }
            ArmsTreeObsorbEffect effect = obj.GetComponent<ArmsTreeObsorbEffect>();
            effect.ObsorbCorpse(this, corpse);
            // The effect is given this tree and the corpse before the pooled object is activated.
            obj.SetActive(true);
        }

        /// <summary>
        /// Applies only with more than 30 teammates. It then returns true when one of the three
        /// groups has more than 7 members while the other two are non-empty, or when there are more
        /// than 10 unit friends. For example, 31 teammates with 8 unit enemies, 1 friend and 1
        /// other enemy give true, while 8, 0 and 1 do not.
        /// </summary>
        protected override bool NeedBreak()
        {
            bool bRet = false;
            if (m_teammates.Count > 30)
            {
                if (m_unitEnemis.Count > 7 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 0)
                {
                    bRet = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 7 && m_otherEnemies.Count > 0)
                {
                    bRet = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 7)
                {
                    bRet = true;
                }
                else if (m_unitFriends.Count > 10)
                {
                    bRet = true;
                }
            }
            return bRet;
        }

        protected override List<BaseUnit> GetNewSkillTarget()
        {
            Unit t = null;
            // Fills m_nearFriends within a radius of 1500.
            GetNearFriends(1500);
            // remove repair and self
            List<Unit> tempFriends = new List<Unit>();
            List<Unit> repairFriends = new List<Unit>();
            for (int i = 0; i < m_nearFriends.Count; ++i)
            {
                Unit friend = m_nearFriends[i] as Unit;
                // In combat every friend is a candidate except Repair and Tree units, which
                // qualify only when below full hp; both lists receive the same units.
                if (m_unitEnemis.Count > 0 || m_otherEnemies.Count > 0 || m_teamTargets.Count > 0)
                {
                    if ((friend.unitID != UnitIDEnum.UU_Repair && friend.unitID != UnitIDEnum.AU_Tree) ||
                        (friend.battle != null && friend.battle.hp < friend.battle.fullHp))
                    {
                        tempFriends.Add(friend);
                        repairFriends.Add(friend);
                    }
                }
                else
                {
                    // Out of combat, tempFriends takes friends below 70% of full hp and
                    // repairFriends takes any friend below full. fullHp is clamped to at least
                    // 0.001 so that a zero maximum does not divide by zero.
                    if (friend != null && friend.battle.finalHp / Mathf.Clamp(friend.battle.fullHp, (float)(0.001f), float.MaxValue) < 0.7f)
                    {
                        tempFriends.Add(friend);
                    }
                    if (friend != null && friend.battle.finalHp < friend.battle.fullHp)
                    {
                        repairFriends.Add(friend);
                    }
                }
            }
            
            // Attackers heal badly hurt friends first and turn to any hurt friend only when their
            // own attack is not valid; defenders and supporters take any hurt friend.
            switch (m_teamRole)
            {
                case TeamRole.Attacker:
                    t = null;
                    if (tempFriends.Count > 0)
                    {
                        t = HealChoose(tempFriends, battle.SkillRange);
                    }
                    else if (!IsAttackValid())
                    {
                        t = HealChoose(repairFriends, battle.SkillRange);
                    }
                    break;
                case TeamRole.Defender:
                    t = HealChoose(repairFriends, battle.SkillRange);
                    break;
                case TeamRole.Supporter:
                    t = HealChoose(repairFriends, battle.SkillRange);
                    break;
            }

            List<BaseUnit> result = new List<BaseUnit>();
            if (t != null)
            {
                result.Add(t);
            }
            else if (battle.hp < battle.fullHp)
            {
                result.Add(this);
            }
            return result;
        }

        /// <summary>
        /// Scores fullHp/hp with hp clamped to 0.01, so lower health ranks higher. A unit at 250 of
        /// 1000 scores 4, ×1.25 for a Defender default role gives 5, ×1.25 when under attack gives
        /// 6.25, and ×1.2 if it is already a target gives 7.5. Only a strictly higher score
        /// replaces the pick, so a tie keeps the earlier unit.
        /// </summary>
        protected Unit HealChoose(List<Unit> friendEnemies, float range)
        {
            float maxScore = float.MinValue;
            Unit chooseTarget = null;
            if (gameObject != null)
            {
                for (int i = 0; i < friendEnemies.Count; ++i)
                {
                    Unit unit = friendEnemies[i];
                    if (unit != null)
                    {
                        float deltaHp = unit.battle.fullHp / Mathf.Clamp(unit.battle.hp, (float)(0.01f), float.MaxValue);
                        float roleFactor = unit.DefaultRole != TeamRole.Defender ? 1 : 1.25f;
                        float underAttackFactor = !unit.battle.isUnderAttack ? 1 : 1.25f;
                        float score = deltaHp * roleFactor * underAttackFactor;
                        if (m_curTargets.Contains(unit))
                        {
                            score *= 1.2f;
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            chooseTarget = unit;
                        }
                    }
                    // Once a pick exists, the scan stops after index m_maxSearchCount + 1, so at
                    // most m_maxSearchCount + 2 entries are looked at; with no pick yet it runs to
                    // the end.
                    if (chooseTarget != null && i > (m_maxSearchCount))
                    {
                        break;
                    }
                }
            }
            return chooseTarget;
        }

        public override bool IsSkillTargetInRange()
        {
            // Only the first current target is checked.
            return m_curTargets.Count > 0 && m_curTargets[0] != null && battle.IsInSkillRange(m_curTargets[0]);
        }

        public override bool IsSkillValid()
        {
            // Also valid whenever enemies or team targets are known, even if the base check fails.
            return base.IsSkillValid() || (m_unitEnemis.Count > 0 || m_otherEnemies.Count > 0 || m_teamTargets.Count > 0);
        }

        public override void SkillBehaviour()
        {
            // The skill is used only on current targets below full hp, and is skipped when there
            // are none.
            List<GameObject> temp = new List<GameObject>();
            for (int i = 0; i < m_curTargets.Count; ++i)
            {
                BaseUnit bu = m_curTargets[i];
                if (bu.battle.hp < bu.battle.fullHp)
                {
                    temp.Add(bu.gameObject);
                }
            }

            if (temp.Count > 0)
            {
                UseDefaultSkill(temp);
            }
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }
            // After the shared target-and-action pass, any move target it chose is dropped when
            // the team or the sight list holds an enemy.
            GetTargetsAndAction(0, true, false);
            bool bHasEnemy = false;
            if (m_teamEnemies.Count > 0)
            {
                bHasEnemy = true;
            }
            else
            {
                for (int i = 0; i < unitsInSight.Count; ++i)
                {
                    if (IsValidEnemy(unitsInSight[i].gameObject))
                    {
                        bHasEnemy = true;
                        break;
                    }
                }
            }
            if (bHasEnemy)
            {
                m_moveTarget = null;
            }
        }

        public override void SkillAction()
        {
            // Uses the skill only when the first final target resolves to a Unit with a battle
            // component below full hp.
            if (m_finalTargets.Count > 0 && m_finalTargets[0] != null)
            {
                BaseUnit u = UnitManager.GetUnit(m_finalTargets[0]);
                if (u is Unit && u.battle != null && u.battle.hp < u.battle.fullHp)
                {
                    UseDefaultSkill(m_finalTargets);
                }
            }   
        }
    }
}
