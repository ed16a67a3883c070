/*
 * Relation and weapon enums. Undefine is -1, and the WeaponType values skip 1 and 3.
 */
using UnityEngine;
namespace valriren
{
    public enum RelationShip
    {
        Undefine = -1,
        Enemy = 0,
        Friend = 1,
        Neutral = 2
    }

    public enum WeaponType
    {
        None = 0,
        Melee_Ground = 2,
        Range_All = 4, 
        Range_Ground = 5, 
        Range_Air = 6, 
    }
} // namespace valriren
