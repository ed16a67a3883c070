/*
 * Filters a unit list by hit points. It either cuts the list down to the single lowest or highest
 * unit, or keeps the units whose HP passes a comparison with compareValue. The selection modes
 * sort with UnitFilter_Sort.SortByHp and trim the list in place. The comparison mode defers to
 * base.ApplyFilter, and CheckReserve holds its per-unit test.
 */
using System;
using System.Collections.Generic;
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_Hp : UnitFilter
    {
        public enum HpFilterType { SelectMinHp, SelectMaxHp, CompareHp }

        public HpType hpType;
        public HpFilterType hpFilterType;
        public SiegeCompratisonTypes compareOperation = SiegeCompratisonTypes.Equal;
        [HideInInspector]
        public float compareValue = 100f;

        public UnitFilter_Hp()
        {
            filterType = UnitFilterType.Hp;
        }

        public override void ApplyFilter(ref List<BaseUnit> units, UnitSearch us2)
        {
            // An empty list or a missing UnitSearch leaves the list unchanged in every mode.
            if (units.Count == 0 || us2 == null)
            {
                return;
            }
            switch (hpFilterType)
            {
                case HpFilterType.SelectMinHp:
                    // After the ascending sort by finalHp the lowest unit comes first, and invert
                    // reverses the list so the highest is kept instead. Example: HPs 30, 10, 20
                    // sort to 10, 20, 30 and 10 stays, or 30 with invert. Both selection modes
                    // rank by finalHp whatever hpType is set to.
                    if (units.Count <= 1)
                    {
                        return;
                    }
                    units.Sort(UnitFilter_Sort.SortByHp);
                    if (invert)
                    {
                        units.Reverse();
                    }
                    units.RemoveRange(1, units.Count - 1);
                    break;
                case HpFilterType.SelectMaxHp:
                    if (units.Count <= 1)
                    {
                        return;
                    }
                    units.Sort(UnitFilter_Sort.SortByHp);
                    if (invert)
                    {
                        units.Reverse();
                    }
                    // Keeps the last element, which is the highest after the ascending sort, or
                    // the lowest when inverted.
                    units.RemoveRange(0, units.Count - 1);
                    break;
                case HpFilterType.CompareHp:
                    base.ApplyFilter(ref units, us2);
                    break;
            }
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            // The selection modes get false here; only CompareHp tests values.
            if (hpFilterType != HpFilterType.CompareHp)
            {
                return false;
            }
            if (u == null || u.battle==null)
            {
                return false;
            }

            // HpType.Hp compares finalHp; any other hpType compares hpPercent.
            float checkingHp = hpType == HpType.Hp ? u.battle.finalHp : u.battle.hpPercent;

            switch (compareOperation)
            {
                case SiegeCompratisonTypes.Equal:
                    // Equal is an exact float comparison.
                    return checkingHp == compareValue;
                case SiegeCompratisonTypes.Less:
                    return checkingHp < compareValue;
                case SiegeCompratisonTypes.LessOrEqual:
                    return checkingHp <= compareValue;
                case SiegeCompratisonTypes.Greater:
                    return checkingHp > compareValue;
                case SiegeCompratisonTypes.GreaterOrEqual:
                    return checkingHp >= compareValue;
            }
            // An operation not listed above fails the unit.
            return false;
        }

    }

}
