/*
 * Enums for choosing and filtering units: value sources, filter kinds, unit collections, target
 * types and filters, a UnitMask bit set, and trigger sources, objects, types and cases.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Custom is 0, so a default ValueSource is Custom.
    /// </summary>
    public enum ValueSource
    {
        Custom,
        UnitAttackDamage,
        SkillDamage,
        UnitHealValue,
    }

    public enum UnitFilterType
    {
        None,
        RelationShip,
        UnitType,
        Orientation,
        Area,
        Number,
        UnitFlag,
        Hp,
        UnitSize,
        Sort,
        Buff,
        SelectOne,
    }

    public enum UnitsCollection
    {
        All,
        UnitsInAgentSight,
        CustomArea,
    }

    public enum TargetType
    {
        AnyBattleUnit,
        Unit,
        Building,
        SpecificID,
        All,
        FlyUnit,
        GroundUnit,
    }


    public enum TargetFilter
    {
        Nearest,
        LowestHp,
        Attackable,
        Corruptible,
        Any,
        Injured,
    }

    /// <summary>
    /// Each value is one bit, so several flags combine with OR; for example,
    /// canMove|canAttack|canHeal is 0x007. Test a flag with AND against the mask.
    /// </summary>
    public enum UnitMask { //unit can do thing bits
        canMove = 0x001, 
        canAttack = 0x002, 
        canHeal = 0x004, 
        canTactics = 0x008, 
        canBeTargeted = 0x010,
        canUseSkill = 0x020, 
        canTouch = 0x040, 
        canFly = 0x080, 
        canSold = 0x100,
        CanJoinTeam = 0x200,
        /// <summary>
        /// CanMove through targetable are aliases of earlier bits, not new flags; CanMove is 0x001
        /// and targetable is 0x010.
        /// </summary>
        CanMove = canMove,
        CanAttack = canAttack,
        CanHeal = canHeal,
        canSkill = canUseSkill,
        targetable = canBeTargeted,
        /// <summary>
        /// New bits resume at 0x400, right after CanJoinTeam (0x200).
        /// </summary>
        CanHaveDot = 0x400,
        CanFightBack = 0x800,
        hitBack = 0x1000,
        forceAttack = 0x2000,
        checkAttack = 0x4000,
        hitResponse = 0x8000,
        rapidResponse = 0x10000,
        searchEnemies = 0x20000,
        attackable = 0x40000,
        selectable = 0x80000,
        inAIView = 0x100000,
        canRangeAttack = 0x200000,
        canTask = 0x400000,
        canBeHeal = 0x800000,
        isChildProtection = 0x1000000,
        UseSwords = 0x2000000,
        Flexible = 0x4000000,
        TargetBuilding = 0x8000000,
        /// <summary>
        /// Player_Normal is bit 28, the highest bit used. The underlying type is int, so bits up to
        /// 30 stay positive.
        /// </summary>
        Player_Normal = 0x10000000,
    }

    public enum TriggerSource
    {
        Camp,
        /// <summary>
        /// CampUnit is another name for Camp (0).
        /// </summary>
        CampUnit = Camp,
    }

    public enum TriggerObjectType
    {
        GameObjects,
        /// <summary>
        /// GameObject aliases GameObjects (0), so UnitID is 1 and Camp is 2.
        /// </summary>
        GameObject = GameObjects,
        UnitID,
        Camp,
    }

    public enum TriggerType
    {
        Reach,
        Capture,
    }
    public enum TriggerCase {
        enter,
        exit
    }
}
