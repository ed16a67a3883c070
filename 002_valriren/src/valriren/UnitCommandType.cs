/*
 * Unit and team command kinds. The shared names carry different numbers, for example AreaDefend is
 * 5 for units but 4 for teams, so converting between the enums needs a mapping by name rather than
 * a cast.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    public enum UnitCommandType
    {
        None = 0,
        ForceMove = 1,
        ForceAttack = 2,
        MoveAttack = 3,
        FollowProtect = 4,
        AreaDefend = 5,
        Hold = 6,
    }

    public enum TeamCommandType
    {
        None = 0,
        ForceMove = 1,
        ForceAttack = 2,
        MoveAttack = 3,
        AreaDefend = 4, 
        FollowProtect = 5, 
        Patrol = 6,
        Hold = 7, 
        RandomBuildingPatrol = 8, 
    }
}
