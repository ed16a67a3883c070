/*
 * Marks the special-forces unit, which only supplies its unit ID and allows a single instance of
 * this component per game object.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 战术部队-特战部队
    /// </summary>
    [DisallowMultipleComponent]
    public class Unit_Commando : Unit
    {
        public override UnitIDEnum unitID
        {
            get
            {
                return UnitIDEnum.UU_Commando;
            }
        }
    }
}
