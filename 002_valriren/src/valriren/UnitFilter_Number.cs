/*
 * Limits a unit list by count. In minimum mode it empties the list unless at least number units
 * are present; otherwise it keeps only the first number units in their current order.
 */
using System;
using System.Collections.Generic;
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_Number : UnitFilter
    {
        public bool minNumberRequire = false;
        public int number = 1;

        public UnitFilter_Number()
        {
            filterType = UnitFilterType.Number;
        }

        public override string Info()
        {
            return "Number = " + number;
        }

        public override void ApplyFilter(ref List<BaseUnit> units, UnitSearch us2)
        {
            if (units == null)
            {
                return;
            }
            if (minNumberRequire)
            {
                if (units.Count < number)
                {
                    units.Clear();
                }
            }
            else
            {
                if (units.Count > number)
                {
                    // Example: with five units and number 3, two are removed from index 3 and the
                    // first three stay, so the list's existing order decides which units survive.
                    units.RemoveRange(number, units.Count - number);
                }
            }
        }

    }

}
