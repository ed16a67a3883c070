/*
 * A flying unit that uses its skill only when at least three valid enemies are inside its attack
 * range. It then picks one of them with the chooser for its team role and returns it as a one-item
 * list, or an empty list otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
  //蝠鲼兵种 
  public class Unit_ArmsMantaRay : Unit
  {
    /// <summary>
    /// Cleared and refilled on each GetNewSkillTarget call; it is public, so the last filtered set
    /// stays readable afterwards.
    /// </summary>
    public List<BaseUnit> m_inRangeEnemies = new List<BaseUnit>();
    public Unit_ArmsMantaRay()
    {
    }

    #region unitID
    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.AU_MantaRay;
      }
    }
    protected override void InitMask()
    {
      base.InitMask();
      this.SetMask(UnitMask.canFly);
    }
    #endregion unitID
    protected override List<BaseUnit> GetNewSkillTarget()
    {
      List<BaseUnit> unitList = new List<BaseUnit>();

      BaseUnit bestTarget = null;
      this.GetNearEnemies(1500);
      m_inRangeEnemies.Clear();
      foreach (BaseUnit unit in m_nearSkillTargets)
      {
        if (this.battle.IsInAttackRange(unit) && IsValidEnemy(unit.gameObject))
        {
          m_inRangeEnemies.Add(unit);
        }
      }
      // With fewer than three in-range enemies, or a role other than the three handled, the result
      // stays empty.
      if (m_inRangeEnemies.Count >= 3)
      {
        switch (m_teamRole)
        {
          case TeamRole.Attacker:
            bestTarget = NormalAttackChooseMinHP(m_inRangeEnemies, battle.SkillRange);
            break;
          case TeamRole.Defender:
            bestTarget = NormalAttackChooseMaxDamage(m_inRangeEnemies, battle.SkillRange);
            break;
          case TeamRole.Supporter:
            bestTarget = NormalAttackChooseAttacking(m_inRangeEnemies, battle.SkillRange);
            break;
        }
        if (bestTarget != null)
        {
          unitList.Add(bestTarget);
        }
      }
      return unitList;
    }
  }
}
