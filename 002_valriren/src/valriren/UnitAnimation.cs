/*
 * Unit animation values, with None at -1 and the rest numbered 0 to 13. A default UnitAnimation is
 * Stand (0), not None.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// None is -1, and Custom is 8.
    /// </summary>
    public enum UnitAnimation
    {
        None = -1,
        Stand = 0,
        Walk = 1,
        Attack = 2,
        Heal = 3,
        Morph = 4,
        Skill = 5,
        DynamicWalkOrStand = 6,
        Run = 7,
        Custom = 8,
        Stun = 9,
        Attack1 = 10,
        BuildFinishUnfold = 11,
        BuildProcessing = 12,
        Dead = 13,
    }
} // namespace valriren
