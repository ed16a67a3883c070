/*
 * Three extra unit conditions, numbered 0 to 2.
 */
using UnityEngine;

namespace valriren
{
    public enum UnitExtraConditionType
    {
        NoEnemyNearby,
        FriendInRange,
        ByTrigger,
    }
}
