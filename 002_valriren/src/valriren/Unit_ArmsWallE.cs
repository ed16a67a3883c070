/*
 * Drives the WallE tactical unit. It gathers enemy Units inside skill range and keeps up to
 * m_skillTargetMaxCount of them, ranked by its team role. It can also spawn pooled copies of units
 * on its own side and attach a clone debuff sized by its skill level. ActionToTargets prefers the
 * skill against the two best-factor friend skill targets. Only when nothing is in skill range does
 * it fall back to weapon 0, and failing both it moves toward a target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 瓦力-机械厂模块
    /// 核心战术模块
    /// </summary>
    public class Unit_ArmsWallE : Unit
    {
        /// <summary>
        /// Optional buff attached to every clone. When it is unset, clones get no debuff.
        /// </summary>
        public Buff cloneDebuff;

        /// <summary>
        /// Cap on targets kept by the three role-based pickers.
        /// </summary>
        public byte m_skillTargetMaxCount = 3;

        public List<BaseUnit> m_inRangeEnemies = new List<BaseUnit>();

        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_WallE; } }

        /// <summary>
        /// For each non-null source unit that has a registered prefab, a pooled copy is spawned at
        /// that unit's position. The copy is given this unit's Tag, and the clone debuff is added
        /// with this unit as sender. Null entries and unit IDs with no prefab are skipped silently.
        /// </summary>
        public void Clone(List<BaseUnit> cloneList)
        {
            if (cloneList == null || cloneList.Count == 0)
            {
                return;
            }

            foreach (BaseUnit fromUnit in cloneList)
            {
                if (fromUnit == null)
                {
                    continue;
                }

                BaseUnit pref = PrefabsManager.GetPrefab(fromUnit.unitID);

                if (pref == null)
                {
                    continue;
                }

                GameObject go = PoolUtil.InstantiateWithPool(pref.gameObject, fromUnit.transform.position);

                BaseUnit u = UnitManager.GetUnit(go);

                u.Tag = Tag;

                // 增加克隆体的debuff
                if (cloneDebuff)
                {
                    UtilGO.AddBuff(go, cloneDebuff, gameObject);
                }
            }            
        }

        /// <summary>
        /// Reacts only to the clone debuff. It converts the skill-level percentages into fractions,
        /// so a Percent1 of 40 becomes 0.4. Nothing is set if the cast or the level data lookup
        /// fails.
        /// </summary>
        public override void OnBuffAddToSender(Buff b)
        {
            if (b != null && b.buffID == BuffIdEnum.UU_WallE_Clone)
            {
                Debuff_WallE_Clone clone = b as Debuff_WallE_Clone;

                UnitSkillLevelData skillLevelData = UnitSkillLevelData.Get(UnitIDEnum.UU_WallE, skillLevel);

                if (clone != null && skillLevelData != null)
                {
                    clone.battleValuePercent0 = skillLevelData.Percent1 / 100.0f;
                    clone.battleValuePercent1 = skillLevelData.Percent2 / 100.0f;
                }
            }
        }

        /// <summary>
        /// Resolves the game objects to units through UnitManager, then runs the same cloning as
        /// the list-of-units overload.
        /// </summary>
        public void Clone(List<GameObject> cloneList)
        {
            Clone(UnitManager.GetUnit(cloneList));
        }

        /// <summary>
        /// Builds m_inRangeEnemies from near enemies within 1500 that are in skill range, valid,
        /// and of type Unit. It then ranks them by team role. For a role other than the three
        /// handled cases, the result stays null.
        /// </summary>
        protected override List<BaseUnit> GetNewSkillTarget()
        {
            List<BaseUnit> list = null;

            GetNearEnemies(1500.0f);

            m_inRangeEnemies.Clear();

            for (int i = 0; i < m_nearSkillTargets.Count; ++i)
            {
                BaseUnit u = m_nearSkillTargets[i];

                if (battle.IsInSkillRange(u) && IsValidEnemy(u.gameObject) && u is Unit)
                {
                    m_inRangeEnemies.Add(u);
                }
            }

            switch (m_teamRole)
            {
                case TeamRole.Attacker:
                    list = GetSkillTargetAsAttacker();
                    break;

                case TeamRole.Defender:
                    list = GetSkillTargetAsDefender();
                    break;

                case TeamRole.Supporter:
                    list = GetSkillTargetAsSupporter();
                    break;
            }

            return list;
        }

        /// <summary>
        /// Insertion sort in descending order of damage. Ties go after existing equals because the
        /// comparison is strict. After each insert, the element at index m_skillTargetMaxCount is
        /// removed, which is the lowest one. Damages 10, 30, 20, 40 become [10], [30,10],
        /// [30,20,10], then [40,30,20,10], which is trimmed to [40,30,20].
        /// </summary>
        protected List<BaseUnit> GetSkillTargetAsAttacker()
        {
            List<BaseUnit> list = new List<BaseUnit>();

            for (int i = 0; i < m_inRangeEnemies.Count; ++i)
            {
                BaseUnit u = m_inRangeEnemies[i];

                if (u != null)
                {
                    if (list.Count == 0)
                    {
                        list.Add(u);
                    }
                    else
                    {
                        float damage = u.battle.damage;
                        bool isInsert = false;

                        for (int j = 0; j < list.Count; ++j)
                        {
                            BaseUnit uu = list[j];

                            if (damage > uu.battle.damage)
                            {
                                isInsert = true;
                                list.Insert(j, u);
                                break;
                            }
                        }

                        if (!isInsert)
                        {
                            list.Add(u);
                        }
                    }

                    // The list grows by at most one per loop, so removing one element keeps it at
                    // the cap.
                    if (list.Count > m_skillTargetMaxCount)
                    {
                        list.RemoveAt(m_skillTargetMaxCount);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Works like the attacker ranking but orders by current hp, highest first, and keeps the
        /// top m_skillTargetMaxCount.
        /// </summary>
        protected List<BaseUnit> GetSkillTargetAsDefender()
        {
            List<BaseUnit> list = new List<BaseUnit>();

            for (int i = 0; i < m_inRangeEnemies.Count; ++i)
            {
                BaseUnit u = m_inRangeEnemies[i];

                if (u != null)
                {
                    if (list.Count == 0)
                    {
                        list.Add(u);
                    }
                    else
                    {
                        float hp = u.battle.hp;
                        bool isInsert = false;

                        for (int j = 0; j < list.Count; ++j)
                        {
                            BaseUnit uu = list[j];

                            if (hp > uu.battle.hp)
                            {
                                isInsert = true;
                                list.Insert(j, u);
                                break;
                            }
                        }

                        if (!isInsert)
                        {
                            list.Add(u);
                        }
                    }

                    if (list.Count > m_skillTargetMaxCount)
                    {
                        list.RemoveAt(m_skillTargetMaxCount);
                    }
                }
            }


            return list;
        }

        /// <summary>
        /// Works like the attacker ranking but orders by 2D distance from this unit, farthest
        /// first. Distances to existing entries are recomputed on every comparison.
        /// </summary>
        protected List<BaseUnit> GetSkillTargetAsSupporter()
        {
            List<BaseUnit> list = new List<BaseUnit>();

            for (int i = 0; i < m_inRangeEnemies.Count; ++i)
            {
                BaseUnit u = m_inRangeEnemies[i];

                if (u != null)
                {
                    if (list.Count == 0)
                    {
                        list.Add(u);
                    }
                    else
                    {
                        float dis = Util2D.Distance2DLogic(u.transform.position, transform.position);
                        bool isInsert = false;

                        for (int j = 0; j < list.Count; ++j)
                        {
                            BaseUnit uu = list[j];

                            if (dis > Util2D.Distance2DLogic(uu.transform.position, transform.position))
                            {
                                isInsert = true;
                                list.Insert(j, u);
                                break;
                            }
                        }

                        if (!isInsert)
                        {
                            list.Add(u);
                        }
                    }

                    if (list.Count > m_skillTargetMaxCount)
                    {
                        list.RemoveAt(m_skillTargetMaxCount);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool SkillActionToForceAttackTarget()
        {
            bool ret = false;

            return ret;
        }

        /// <summary>
        /// All per-frame target lists and the move target are cleared first, so every pass starts
        /// fresh.
        /// </summary>
        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }

            m_validSkillTargets.Clear();
            m_validWeapon0Targets.Clear();
            m_inRangeTargets.Clear();
            m_finalTargets.Clear();
            m_moveTarget = null;

            // True when team enemies exist or something has hit this unit. The skill is used only
            // in that case.
            bool hasStore = false;

            if (m_teamEnemies.Count > 0)
            {
                hasStore = true;
            }

            if (!hasStore && battle.enemyHitMe != null)
            {
                hasStore = true;
            }

            if (IsDefaultSkillUsable() && !isSilent)
            {
                // 只有有攻击目标的时候 才使用技能
                if (hasStore)
                {
                    // Skill candidates come from RefreshFriendSkillTargets. GetInRangeTargets then
                    // fills m_inRangeTargets with those inside SkillRange.
                    RefreshFriendSkillTargets();

                    if (m_validSkillTargets.Count > 0)
                    {
                        GetInRangeTargets(m_validSkillTargets, battle.SkillRange);
                        
                        if (m_inRangeTargets.Count > 0)
                        {
                            m_finalTargets.Clear();

                            // 最牛逼的那个
                            float max = float.MinValue;
                            // Starts from the first entry, so with equal factors the earliest
                            // target wins because the comparison is strict.
                            GameObject g = m_inRangeTargets[0].gameObject;

                            for (int i = 0; i < m_inRangeTargets.Count; ++i)
                            {
                                DamageFactorValue factorValue = DamageFactor.GetFactor(unitID, m_inRangeTargets[i].unitID, DamageFactorWeapon.Skill);

                                float tmp = 100.0f * factorValue;

                                if (tmp > max)
                                {
                                    max = tmp;
                                    g = m_inRangeTargets[i].gameObject;
                                }
                            }

                            m_finalTargets.Add(g);

                            // 第二个最牛逼的那个
                            if (m_inRangeTargets.Count > 1)
                            {
                                max = float.MinValue;

                                for (int i = 0; i < m_inRangeTargets.Count; ++i)
                                {
                                    DamageFactorValue factorValue = DamageFactor.GetFactor(unitID, m_inRangeTargets[i].unitID, DamageFactorWeapon.Skill);

                                    float tmp = 100.0f * factorValue;

                                    if (tmp > max && m_inRangeTargets[i].gameObject != m_finalTargets[0])
                                    {
                                        max = tmp;
                                        g = m_inRangeTargets[i].gameObject;
                                    }
                                }

                                m_finalTargets.Add(g);
                            }

                            SkillAction();
                        }
                    }
                }
            }

            // Weapon 0 is tried only when the skill phase left no in-range targets. That covers
            // both a skill that was not cast and one that found nobody in range.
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
                        // Nothing is inside weapon 0 range, so the stored target is dropped.
                        m_storeTarget = null;
                    }
                }
            }

            // Nothing is in range for either action, so the unit moves toward skill targets first,
            // or weapon 0 targets if there are none.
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
