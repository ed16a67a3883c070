/*
 * Unit event codes with explicit values. The numbers are not in declaration order and leave gaps,
 * such as BuildProcessing = 101 next to BuildFinished = 15. Code should compare enum members
 * rather than rely on ordering or a contiguous range.
 */
using UnityEngine;

namespace valriren
{
    public enum UnitEvent
    {
        None = 0,

        UnitCreate = 1,
        UnitDead = 2,
        UnitDestroy = 3,

        AttackActionStart = 4,
        AttackActionRelease = 5,
        AttackActionStop = 6,

        GetHit = 7,
        BulletHit = 8,

        PlayerOwnerChange = 10,

        FireBullet = 12,
        UnitSpawn = 13,

        BuildStart = 14,
        BuildFinished = 15, 
        BuildProcessing = 101, 
        UpgradeStart = 46,
        Upgrading = 47, 
        UpgradeFinished = 48,

        ResourceCollected = 16,
        ResourceLoot = 38, 

        UnitInSight = 17,
        UnitOutSight = 18,

        MorphStart = 19,
        MorphStop = 20,

        MoveStop = 21,
        MoveStart = 22,

        SkillStart = 23,
        SkillComplete = 24,

        UnitCommand = 25,

        HealStart = 26,
        HealRelease = 37,
        HealStop = 27,
        GetHeal = 28,

        StandStart = 29,
        StandStop = 30,

        CustomBehaviorStart = 31,
        CustomBehaviorStop = 32,

        BuffAdd = 34,
        BuffRemove = 35,

        UnitReborn = 36,

        PlayerCreateAction = 200,
        PlayerSellAction = 201,
        SoldBuilding = 39,

        StunStart = 40,
        StunStop = 41,

        MovingToNewPos = 42,

        BeTaunted = 43,

        FrontDirectionChange = 44,

        UnitSelectedStateChange = 45,

        CorruptionDishBreakup = 91,

        CollectSucceed = 49,
        /// <summary>
        /// These are aliases, not new codes. UE_NAME_START_MOVE equals MoveStart (22) and
        /// UE_NAME_STOP_MOVE equals MoveStop (21), so they match each other in comparisons and
        /// switches.
        /// </summary>
        UE_NAME_START_MOVE = MoveStart,
        UE_NAME_STOP_MOVE = MoveStop,
    }
}
