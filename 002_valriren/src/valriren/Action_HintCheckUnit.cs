/*
 * Base for the hint actions, which target either the explicit `unit` or every unit found by
 * CheckUnit. CheckUnit fetches all units from UnitManager and keeps those whose alias equals
 * `alias` and whose unitID matches any name in `units`.
 */
using UnityEngine;
using valriren;
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace valriren
{
    public class Action_HintCheckUnit : ActionTask
    {
        public BaseUnit unit;

        [SerializeField]
        protected string alias;

        [SerializeField]
        protected List<string> units = new List<string>();

        public List<BaseUnit> CheckUnit()
        {
            List<BaseUnit> unitList = new List<BaseUnit>();
            List<BaseUnit> resultList = new List<BaseUnit>();
            UnitManager.GetAllUnits(ref unitList);
            foreach (BaseUnit u in unitList)
            {
                if (u.alias == alias)
                {
                    for (var i = 0; i < units.Count; i++)
                    {
                        // Enum.Parse throws for a name that is not a UnitIDEnum member, and it
                        // matches case-sensitively. The parse is repeated for every unit that
                        // matches the alias.
                        UnitIDEnum unitID = (UnitIDEnum)System.Enum.Parse(typeof(UnitIDEnum), units[i]);
                        if (u.unitID == unitID)
                        {
                            // A name listed twice adds the same unit twice.
                            resultList.Add(u);
                        }
                    }
                }
            }
            return resultList;
        }
    
    }

}
