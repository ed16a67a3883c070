/*
 * Target search types: a delegate that picks one BaseUnit from a list given a range, plus enums
 * for the search range and the search origin.
 */
using System.Collections.Generic;
using UnityEngine;
namespace valriren
{
    public delegate BaseUnit SelectTargetFunc(List<BaseUnit> nearEnemies, float range);
    public enum SearchRange
    {
        UnitAttackRange,
        UnitSearchRange,
        SpecificRange,
        All,
    }

    public enum SearchFrom
    {
        Agent,
        SpecificObject,
        SpecificPosition,
    }
}
