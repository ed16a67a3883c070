/*
 * Declares a building whose unit ID is always AS_Base.
 */
using UnityEngine;

namespace valriren
{
    public class Building_HerseyCamp : Building
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.AS_Base; } }
    }
}
