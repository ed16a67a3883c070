/*
 * Reports UU_Mitrailleur as its unit ID; DisallowMultipleComponent allows one per GameObject.
 */
using UnityEngine;

namespace valriren
{
  //机枪手兵种
  [DisallowMultipleComponent]
  public class Unit_ArmsMitrailleur : Unit
  {
    public Unit_ArmsMitrailleur()
    {
    }

    #region unitID
    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.UU_Mitrailleur;
      }
    }
    #endregion unitID

  }
}
