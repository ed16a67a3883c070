/*
 * Unit that picks an enemy, plays an attack animation, applies a corruption debuff, teleports onto
 * the target and then returns itself to the pool. UpdateCorruptionTarget keeps the current target
 * while it stays corruptible; otherwise it ranks units in sight with CompareTarget. Corruption
 * starts the coroutine, guarded by isCorrupting, and CancelCorruption or CleanUp stops it. For
 * normal attacks, GetNewAttackTarget scores nearby enemies by a role-specific rule. Each rule adds
 * a bonus for the current target and for enemies that already carry the corruption debuff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren {
	[DisallowMultipleComponent]
	public class Unit_ArmsCorruptor : Unit {
		public Buff corruptorDebuff;

		/// <summary>
		/// Set by Corruption and cleared only by CancelCorruption, so a second Corruption call is
		/// ignored until the first is cancelled.
		/// </summary>
		private bool isCorrupting = false;
		private List<BaseUnit> unitList = new List<BaseUnit> ();

		public override UnitIDEnum unitID {
			get {
				return UnitIDEnum.AU_Corruptor;
			}
		}

		public GameObject UpdateCorruptionTarget(GameObject current) {
			if (IsTargetCorruptible (UnitManager.GetUnit (current))) {
				return current;
			}

			GetUnitsInSight (ref unitList);
			if (unitList.Count == 0) {
				return null;
			}

			// Drops every unit that fails IsTargetUnCorruptible, so whatever is left is already a
			// valid candidate and only needs ranking.
			unitList.RemoveAll (IsTargetUnCorruptible);
			if (unitList.Count == 0) {
				return null;
			}

			// After sorting by CompareTarget, index 0 is the preferred candidate.
			unitList.Sort (CompareTarget);
			GameObject go = unitList [0].gameObject;

			return go;
		}

		private bool IsTargetCorruptible(BaseUnit u) {
			return !IsTargetUnCorruptible (u);
		}

		/// <summary>
		/// Returns true (reject) for null, non-Unit, same-tag, inactive, battle-less or dead units,
		/// for Small units, and for units whose corruption debuff is already at max level.
		/// </summary>
		private bool IsTargetUnCorruptible(BaseUnit u) {
			bool valid = u == null || !(u is Unit) || CompareTag (u.Tag) || !u.gameObject.activeInHierarchy 
			             || u.battle == null || u.battle.isDead;
			if (valid) {
				return true;
			}

			Unit unit = u as Unit;
			if (unit.sizeType == UnitSize.Small) {
				return true;
			}

			// Corrupted max level unit
			if (!valid) {
				Debuff_ArmsCorruptor d = unit.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) as Debuff_ArmsCorruptor;
				if (d != null && d.isMaxLevel) {
					return true;
				}
			}

			return valid;
		}

		/// <summary>
		/// Sorts ascending by size as an int minus the current corruption level, with results of 0
		/// placed last. For example, values 3 and 1 put the 1 first, while 0 and 2 put the 2 first.
		/// Ties fall back to hp minus corruptedHp, lowest first; units that are not Unit compare
		/// equal.
		/// </summary>
		private int CompareTarget(BaseUnit u1, BaseUnit u2) {
			Unit unit1 = u1 as Unit;
			Unit unit2 = u2 as Unit;
			if (unit1 == null || unit2 == null) {
				return 0;
			}

			Debuff_ArmsCorruptor d1 = unit1.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) as Debuff_ArmsCorruptor;
			Debuff_ArmsCorruptor d2 = unit2.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) as Debuff_ArmsCorruptor;
			int sizeCorrupt1 = (int)unit1.sizeType - (d1 != null ? d1.buffLevel : 0);
			int sizeCorrupt2 = (int)unit2.sizeType - (d2 != null ? d2.buffLevel : 0);
			if (sizeCorrupt1 != sizeCorrupt2) {
				if (sizeCorrupt1 == 0) {
					return 1;
				} else if (sizeCorrupt2 == 0) {
					return -1;
				}
				return sizeCorrupt1 < sizeCorrupt2 ? -1 : 1;
			}

			float hp1 = unit1.battle.finalHp - (d1 != null ? d1.corruptedHp : 0);
			float hp2 = unit2.battle.finalHp - (d2 != null ? d2.corruptedHp : 0);
			if (hp1 != hp2) {
				return hp1 < hp2 ? -1 : 1;
			}

			return 0;
		}

		public void Corruption(GameObject target) { 
			if (isCorrupting || target == null || battle == null || !battle.IsValidEnemy(target)) {
				return;
			}

			// The flag is set before the active check, so an inactive unit still counts as
			// corrupting until CancelCorruption runs.
			isCorrupting = true;
			if (!gameObject.activeInHierarchy) {
				return;
			}
			StartCoroutine (CorruptionCoroutine (target));
		}

		public void CancelCorruption() {
			if (!isCorrupting) {
				return;
			}

			isCorrupting = false;
			// StopAllCoroutines also ends a nested PlayAnimationCoroutine, because it was started
			// on this same component.
			StopAllCoroutines ();
			RaiseUnitEvent (UnitEvent.CustomBehaviorStop);
		}

		protected override void CleanUp() {
			GetComponent<Renderer> ().enabled = true;
			CancelCorruption();
			base.CleanUp();
		}

		private IEnumerator CorruptionCoroutine(GameObject target) {
			LookAt (target);

			RaiseUnitEvent(UnitEvent.CustomBehaviorStart);
			string aniClipName = "ArmsCorruptor_Attack_1";
			yield return StartCoroutine (PlayAnimationCoroutine (aniClipName));

			// The target is checked again after the wind-up animation, because it may have died or
			// reached max corruption meanwhile.
			if (IsTargetUnCorruptible (UnitManager.GetUnit (target))) {
				CancelCorruption ();
				yield break;
			}

			if (corruptorDebuff != null) {
				UtilGO.AddBuff (target, corruptorDebuff, gameObject);
			}

			aniClipName = "ArmsCorruptor_Attack_Effect_1";
			Teleport (target.transform.position);
			yield return StartCoroutine (PlayAnimationCoroutine (aniClipName));

			RaiseUnitEvent(UnitEvent.CustomBehaviorStop);
			// The corruptor consumes itself: after the effect animation it goes back to the pool
			// rather than staying in play.
			PoolUtil.DestroyWithPool (gameObject);
		}

        public override bool IsSkillValid() {
            return false;
        }

        protected override List<BaseUnit> GetNewAttackTarget()
        {
            BaseUnit target = null;

            GetNearEnemies(1500f);
            // Roles other than these three leave target null, so the list comes back empty.
            switch (m_teamRole)
            {
                case TeamRole.Attacker:
                    target = ChooseMinHP(m_nearEnemies, battle.attackRange);
                    break;

                case TeamRole.Defender:
                    target = ChooseMaxDamage(m_nearEnemies, battle.attackRange);
                    break;

                case TeamRole.Supporter:
                    target = ChooseAttacking(m_nearEnemies, battle.attackRange);
                    break;
            }

            List<BaseUnit> list = new List<BaseUnit>();
            if (target != null)
            {
                list.Add(target);
            }
            return list;
        }

        /// <summary>
        /// Scores each enemy as distanceFactor times 4000/hp. Inside range, distanceFactor is 1 +
        /// 1/distance; outside it is range/distance². With range 300, an enemy at 100 gives 1.01,
        /// and one at 600 gives 0.5/600 ≈ 0.00083, so any in-range enemy beats every out-of-range
        /// one. An enemy with hp 2000 has an hp factor of 2.
        /// </summary>
        protected BaseUnit ChooseMinHP(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit unit = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit t = nearEnemies[i];
                    if (t != null && t.battle != null)
                    {
                        float distance = Util2D.Distance2DLogic(t.transform.position, transform.position);
                        // Clamping to 0.01 avoids division by zero when an enemy shares this
                        // unit's position.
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
                        float score = distanceFactor * hpFactor;
                        if (m_curTargets.Contains(t))
                        {
                            // Preferring the current target by 20% reduces switching between
                            // enemies with close scores.
                            score *= 1.2f;
                        }

                        if (t is Unit)
                        {
                            Unit unitT = (Unit)t;
                            if (unitT.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            unit = t;
                        }
                    }

                    // Once a candidate exists, the scan stops after index m_maxSearchCount, so
                    // long lists are only partly scored.
                    if (unit != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }

            return unit;
        }

        /// <summary>
        /// Same distance and bonus rules as ChooseMinHP, but weighted by damage + attackRange/10;
        /// for example, damage 50 with range 200 gives 70.
        /// </summary>
        protected BaseUnit ChooseMaxDamage(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit unit = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit t = nearEnemies[i];
                    if (t != null && t.battle != null)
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
                        
                        float damageFactor = t.battle.damage + t.battle.attackRange / 10;
                        float score = distanceFactor * damageFactor;
                        if (m_curTargets.Contains(t))
                        {
                            score *= 1.2f;
                        }

                        if (t is Unit)
                        {
                            Unit unitT = (Unit)t;
                            if (unitT.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            unit = t;
                        }
                    }

                    if (unit != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }

            return unit;
        }

        /// <summary>
        /// Weights enemies that are attacking by 1.25. Unlike the other two rules, it does not
        /// require t.battle.
        /// </summary>
        protected BaseUnit ChooseAttacking(List<BaseUnit> nearEnemies, float range)
        {
            float maxScore = float.MinValue;
            BaseUnit unit = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit t = nearEnemies[i];
                    if (t != null)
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
                        float attackFactor = t.isAttacking ? 1.25f : 1f;

                        float score = distanceFactor * attackFactor;
                        if (m_curTargets.Contains(t))
                        {
                            score *= 1.2f;
                        }

                        if (t is Unit)
                        {
                            Unit unitT = (Unit)t;
                            if (unitT.GetBuff(BuffIdEnum.AU_Corruptor_Corruption) != null)
                            {
                                score *= 1.25f;
                            }
                        }
                        if (score > maxScore)
                        {
                            maxScore = score;
                            unit = t;
                        }
                    }

                    if (unit != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }

            return unit;
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }

            // Runs only when CheckRefreshTarget allows a refresh this call.
            GetTargetsAndAction(1, false, false);
        }
	}
}
