/*
 * A flying unit whose skill targets only ground enemies. It gathers nearby enemies, drops the
 * flying ones, and lets the selector for its current team role pick at most one target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
  //独立战争单位  
  public class Unit_ArmsIndependence : Unit
  {
    public Unit_ArmsIndependence()
    {
    }
    #region 继承接口
    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.UU_Independence;
      }
    }
    protected override void InitMask()
    {
      base.InitMask();
      this.SetMask(UnitMask.canFly);
    }
    protected override List<BaseUnit> GetNewSkillTarget()
    {
      BaseUnit unit = null;
      this.GetNearEnemies(1500.0f);
      List<BaseUnit> unitList = new List<BaseUnit>();
      for (int i = 0; i < m_nearSkillTargets.Count; i++)
      {
        BaseUnit unit2 = m_nearSkillTargets[i];
        if (!unit2.isFlyUnit)
        {
          unitList.Add(unit2);
        }
      }
      // The selector is indexed by m_teamRole, so each role can rank the ground enemies
      // differently; a null pick gives an empty list.
      unit = this.m_selectFunc[this.m_teamRole](unitList, battle.SkillRange);

      List<BaseUnit> units = new List<BaseUnit>();
      if (unit != null)
      {
        units.Add(unit);
      }
      return units;
    }
    #endregion 继承接口
  }
}
