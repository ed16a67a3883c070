/*
 * Trap level-up state, plus a delegate that receives a UnitIDEnum and a level.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    public enum TrapLevelUpState
    {
        None,
        LevelUp,
    }

    public delegate void OnUTrapLevelUpFinishedDelegete(UnitIDEnum t, int level);
} // namespace valriren
