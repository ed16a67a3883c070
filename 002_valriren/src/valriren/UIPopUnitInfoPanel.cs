/*
 * Building and unit kinds for the UI. UI_UnitType uses -1 for None so that Unit is 0, while
 * UI_BuildingType keeps None at 0.
 */
using UnityEngine;
using valriren.UI;
using valriren;

namespace valriren
{
    public enum UI_BuildingType
    {
        None = 0,
        Res = 1,
        Def = 2,
    }

    public enum UI_UnitType
    {
        None = -1,
        Unit = 0,
        Mine = 1,
        Building = 2,
        Skill = 3,
        Leader = 4,
    }



}
