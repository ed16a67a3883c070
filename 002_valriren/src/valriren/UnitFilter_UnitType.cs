/*
 * Keeps units by kind, testing either the unit itself or, under UnitAttackTarget, the enemy unit
 * it is currently fighting.
 */
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_UnitType : UnitFilter
    {
        public enum CheckTarget { Unit, UnitAttackTarget }

        public enum UnitType { BattleUnit, Unit, Building, SpecificID, FlyUnit, GroundUnit }

        public CheckTarget checkTarget;
        public UnitType unitType;
        [HideInInspector]
        public UnitIDEnum specificID;

        public UnitFilter_UnitType()
        {
            filterType = UnitFilterType.UnitType;
        }

        public override string Info()
        {
            return "UnitType = " + unitType;
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            if (u == null)
            {
                return false;
            }

            // Under UnitAttackTarget the remaining tests run on battle.enemyUnit, and a unit with
            // no battle or no enemy fails.
            if (checkTarget == CheckTarget.UnitAttackTarget)
            {
                if (u.battle == null || u.battle.enemy == null)
                {
                    return false;
                }
                u = u.battle.enemyUnit;
            }
            Unit unit = u as Unit;

            switch (unitType)
            {
                case UnitType.BattleUnit:
                    // BattleUnit means any unit that has a battle component.
                    return u.battle != null;
                case UnitType.Unit:
                    return unit != null;
                case UnitType.Building:
                    return u is Building;
                case UnitType.SpecificID:
                    // Compares the unit's id with the enum member's name from ToString as an
                    // exact, case-sensitive match.
                    return u.id == specificID.ToString();
                case UnitType.FlyUnit:
                    // FlyUnit and GroundUnit both require a Unit, so any other BaseUnit fails both
                    // tests.
                    return unit != null && unit.isFlyUnit;
                case UnitType.GroundUnit:
                    return unit != null && !unit.isFlyUnit;
            }

            return false;
        }
    }

}
