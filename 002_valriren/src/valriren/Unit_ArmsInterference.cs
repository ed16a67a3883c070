/*
 * Reports AU_Interference as its unit ID and otherwise keeps everything Unit provides.
 */
using UnityEngine;

namespace valriren
{
  //干扰波兵种
  public class Unit_ArmsInterference : Unit
  {
    public Unit_ArmsInterference()
    {
    }

    #region unitID
    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.AU_Interference;
      }
    }
    #endregion unitID

  }
}
