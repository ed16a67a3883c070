/*
 * Unit state bit flags and a unit status type.
 */
using valriren;

namespace valriren
{
    //主要是解决看上去是一个状态的时候，其实是两个状态或者多个状态的问题。
    public enum UnitState
    {
        /// <summary>
        /// Each state is a separate bit, so a unit can hold several at once; for example,
        /// isMoving|isAttacking is 0x006. No member is 0, so 0 means no state is set.
        /// </summary>
        isStanding = 0x001,
        isMoving = 0x002,
        isAttacking = 0x004,
        isMorphing = 0x008,
        isUsingSkill = 0x010,
        isTaunted = 0x020,
        isSelected = 0x040,
        isStunned = 0x080,
        isSilent = 0x100,
        isInvisible = 0x200,
        isControlImmune = 0x400,
    }

    public enum UnitStatusType
    {
        /// <summary>
        /// Invulnerable aliases isInvulnerable (0).
        /// </summary>
        isInvulnerable = 0,
        Invulnerable = isInvulnerable,
    }
} // namespace valriren
