/*
 * Skill level-up state, plus a delegate that receives a SkillIDEnum and a level.
 */
using UnityEngine;

namespace valriren
{
    public enum PlayerSkillLevelUpState
    {
        None,
        LevelUp,
    }

    public delegate void OnSkillLevelUpFinishedDelegete(SkillIDEnum s, int level);
} // namespace valriren
