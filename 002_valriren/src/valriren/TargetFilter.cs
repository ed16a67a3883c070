using UnityEngine;

namespace valriren
{
    public enum ValueSource
    {
        Custom,
        UnitAttackDamage,
        SkillDamage,
        UnitHealValue,
    }

    /// <summary>
    /// Members count up from 0; None is 0, so the default value is None.
    /// </summary>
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
    /// Each member is its own bit and they can be ORed: canMove | canAttack is 0x003. The highest
    /// bit is 0x200, so a new flag needs 0x400.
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
    }

    /// <summary>
    /// Has one member, Camp, which is also 0 and so the default.
    /// </summary>
    public enum TriggerSource
    {
        Camp,
    }

    public enum TriggerObjectType
    {
        GameObjects,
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
