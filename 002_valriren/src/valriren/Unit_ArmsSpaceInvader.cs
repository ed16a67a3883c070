/*
 * An enemy-fighting unit whose attack and skill share one target search. Both gather enemies
 * within 1500 and let the team role pick a scorer, and they differ only in the range passed. Each
 * scorer multiplies a distance factor by its own measure: low HP, damage plus a tenth of attack
 * range, or whether the enemy is attacking. It then boosts current targets by 1.2 and enemies
 * whose DefaultRole is Attacker by 1.25, and keeps the highest score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
  //侵略者兵种
  public class Unit_ArmsSpaceInvader : Unit
  {
    public Unit_ArmsSpaceInvader()
    {
    }

    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.AU_SpaceInvader;
      }
    }

    /// <summary>
    /// Uses the same selection as the skill, with attackRange shaping the distance factor.
    /// </summary>
    protected override List<BaseUnit> GetNewAttackTarget()
    {
      return GetTarget(battle.attackRange);
    }

    protected override List<BaseUnit> GetNewSkillTarget()
    {
      return GetTarget(battle.SkillRange);
    }

    /// <summary>
    /// Returns at most one target; a role other than the three handled, or no valid enemy, gives an
    /// empty list.
    /// </summary>
    protected List<BaseUnit> GetTarget(float range)
    {
      BaseUnit bestTarget = null;
      this.GetNearEnemies(1500.0f);
      switch (m_teamRole)
      {
        case TeamRole.Attacker:
          bestTarget = AttackChooseMinHP(m_nearSkillTargets, range);
          break;
        case TeamRole.Defender:
          bestTarget = AttackChooseMaxDamage(m_nearSkillTargets, range);
          break;
        case TeamRole.Supporter:
          bestTarget = AttackChooseAttacking(m_nearSkillTargets, range);
          break;
      }
      List<BaseUnit> units = new List<BaseUnit>();
      if (bestTarget != null)
      {
        units.Add(bestTarget);
      }
      return units;
    }

    protected BaseUnit AttackChooseMinHP(List<BaseUnit> nearEnemies, float range)
    {
      float bestChoose = float.MinValue;
      BaseUnit bestTarget = null;
      if (this.gameObject != null)
      {
        for (int i = 0; i < nearEnemies.Count; i++)
        {
          BaseUnit unit = nearEnemies[i];
          if (unit != null && unit.battle != null && IsValidEnemy(unit.gameObject))
          {

            // The distance is clamped to at least 0.01, so an overlapping enemy does not divide by
            // zero.
            float distance = Util2D.Distance2DLogic(unit.transform.position, this.transform.position);
            distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
            float distanceFactor = range / distance;
            // Enemies inside range score 1 + 1/distance, just above 1, while those beyond score
            // range / distance², so in-range enemies are strongly favoured. E.g. with range 500,
            // distance 250 gives about 1.004 and distance 1000 gives 500 / 1000 / 1000 = 0.0005.
            if (distanceFactor > 1.0f)
            {
              distanceFactor = 1.0f + 1.0f / distance;
            }
            else
            {
              distanceFactor /= distance;
            }

            // Current HP is divided into 4000, so lower HP scores higher: 400 HP gives 10 and 2000
            // HP gives 2.
            float min_hp_factor = 4000.0f / Mathf.Clamp(unit.battle.hp, 0.01f, float.MaxValue);

            float chooseFactor = distanceFactor * min_hp_factor;
            if (m_curTargets.Contains(unit))
            {
              chooseFactor *= 1.2f;
            }
            if (unit is Unit)
            {
              Unit unitHero = (Unit)unit;
              if (unitHero.DefaultRole == TeamRole.Attacker)
              {
                chooseFactor *= 1.25f;
              }
            }
            if (chooseFactor > bestChoose)
            {
              bestChoose = chooseFactor;
              bestTarget = unit;
            }
          }
          else
          {
            // Entries that are null, lack battle, or are not valid enemies are logged and skipped.
            UniLog.LogError("unit != null && unit.battle != null");
          }
          // Once some target exists, scanning stops after index m_maxSearchCount + 1.
          if (bestTarget != null && i > m_maxSearchCount)
            break;
        }
      }
      return bestTarget;
    }

    protected BaseUnit AttackChooseMaxDamage(List<BaseUnit> nearEnemies, float range)
    {
      float bestChoose = float.MinValue;
      BaseUnit bestTarget = null;
      if (this.gameObject != null)
      {
        for (int i = 0; i < nearEnemies.Count; i++)
        {
          BaseUnit unit = nearEnemies[i];
          if (unit != null && unit.battle != null && IsValidEnemy(unit.gameObject))
          {
            float distance = Util2D.Distance2DLogic(unit.transform.position, this.transform.position);
            distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
            float distanceFactor = range / distance;
            if (distanceFactor > 1.0f)
            {
              distanceFactor = 1.0f + 1.0f / distance;
            }
            else
            {
              distanceFactor /= distance;
            }

            // Damage plus a tenth of attack range: damage 50 with range 300 gives 80.
            float max_damage_hp_factor = (unit.battle.damage + unit.battle.attackRange / 10.0f);

            float chooseFactor = distanceFactor * max_damage_hp_factor;
            if (m_curTargets.Contains(unit))
            {
              chooseFactor *= 1.2f;
            }
            if (unit is Unit)
            {
              Unit unitHero = (Unit)unit;
              if (unitHero.DefaultRole == TeamRole.Attacker)
              {
                chooseFactor *= 1.25f;
              }
            }
            if (chooseFactor > bestChoose)
            {
              bestChoose = chooseFactor;
              bestTarget = unit;
            }
          }
          if (bestTarget != null && i > m_maxSearchCount)
            break;
        }
      }
      return bestTarget;
    }

    protected BaseUnit AttackChooseAttacking(List<BaseUnit> nearEnemies, float range)
    {
      float bestChoose = float.MinValue;
      BaseUnit bestTarget = null;
      if (this.gameObject != null)
      {
        for (int i = 0; i < nearEnemies.Count; i++)
        {
          BaseUnit unit = nearEnemies[i];
          // Unlike the other two scorers, this one does not require battle to be set, since it
          // reads only isAttacking.
          if (unit != null && IsValidEnemy(unit.gameObject))
          {
            float distance = Util2D.Distance2DLogic(unit.transform.position, this.transform.position);
            distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
            float distanceFactor = range / distance;
            if (distanceFactor > 1.0f)
            {
              distanceFactor = 1.0f + 1.0f / distance;
            }
            else
            {
              distanceFactor /= distance;
            }

            float final_hp_factor = unit.isAttacking ? 1.25f : 1.0f;//定死为1.25赋权值是有问题的 因为magnify值小于25%可能会导致选了错误的target

            float chooseFactor = distanceFactor * final_hp_factor;
            if (m_curTargets.Contains(unit))
            {
              chooseFactor *= 1.2f;
            }
            if (unit is Unit)
            {
              Unit unitHero = (Unit)unit;
              if (unitHero.DefaultRole == TeamRole.Attacker)
              {
                chooseFactor *= 1.25f;
              }
            }
            if (chooseFactor > bestChoose)
            {
              bestChoose = chooseFactor;
              bestTarget = unit;
            }
          }
          if (bestTarget != null && i > m_maxSearchCount)
            break;
        }
      }
      return bestTarget;
    }
  }
}
