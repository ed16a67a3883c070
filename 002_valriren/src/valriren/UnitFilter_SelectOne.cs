/*
 * Reduces a unit list to one unit, picked by the minimum or maximum of distance to the agent, HP
 * or HP percent. ApplyFilter records the UnitSearch as owner so that distances can reach its
 * agent. It swaps Min and Max when invert is set, then replaces the list's contents with
 * SelectOneUnit's pick.
 */
using System.Collections.Generic;
using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_SelectOne : UnitFilter
    {
        public enum ParamCompare { Min, Max }
        public enum UnitParamType { None, DistanceToAgent, HpPercent, Hp }

        public ParamCompare compare;
        public UnitParamType param = UnitParamType.DistanceToAgent;


        public UnitFilter_SelectOne()
        {
            filterType = UnitFilterType.SelectOne;
        }

        public override string Info()
        {
            return string.Format("Select Unit = {0} {1}", compare, param);
        }

        public override void ApplyFilter(ref List<BaseUnit> units, UnitSearch us)
        {
            owner = us;
            ParamCompare paramCompare = compare;
            if (invert)
            {
                if (paramCompare == ParamCompare.Max)
                {
                    paramCompare = ParamCompare.Min;
                }
                else if (paramCompare == ParamCompare.Min)
                {
                    paramCompare = ParamCompare.Max;
                }
            }
            // The list ends with exactly one entry, and that entry is null when the input was
            // empty or held only nulls.
            BaseUnit u = SelectOneUnit(units, param, paramCompare);
            units.Clear();
            units.Add(u);
        }

        protected BaseUnit SelectOneUnit(List<BaseUnit> units, UnitParamType paramType, ParamCompare paramCompare)
        {
            if (units == null || units.Count <= 0)
            {
                return null;
            }
            float selectParam = 0;
            BaseUnit tu = null;

            // A linear scan that skips nulls. The first non-null unit seeds the pick, and later
            // units replace it only on a strict improvement, so ties keep the earliest. Example:
            // with Min over values 4, 1, 1, the second unit wins.
            for (int i = 0; i < units.Count; ++i)
            {
                BaseUnit u = units[i];
                if (u == null)
                {
                    continue;
                }
                float p = GetUnitParam(u, paramType);
                if (tu == null)
                {
                    tu = u;
                    selectParam = p;
                    continue;
                }
                if (paramCompare == ParamCompare.Min)
                {
                    if (p < selectParam)
                    {
                        tu = u;
                        selectParam = p;
                    }
                }
                else if (paramCompare == ParamCompare.Max)
                {
                    if (p > selectParam)
                    {
                        tu = u;
                        selectParam = p;
                    }
                }
            }
            return tu;
        }

        /// <summary>
        /// Missing data reads as 0: a null unit, a missing owner or agent for distance, a missing
        /// battle for HP, and the None type. Under None every unit scores 0, so the first non-null
        /// unit is picked.
        /// </summary>
        protected float GetUnitParam(BaseUnit u, UnitParamType param)
        {
            if (u == null)
            {
                return 0;
            }
            switch (param)
            {
                case UnitParamType.DistanceToAgent:
                    if (owner == null || owner.agent == null)
                    {
                        return 0;
                    }
                    // Distance is the Util2D.SqrDistance2DLogic value between the unit and the
                    // agent, and only its ordering matters here.
                    return Util2D.SqrDistance2DLogic(u.transform.position, owner.agent.transform.position);
                case UnitParamType.Hp:
                    return u.battle == null ? 0 : u.battle.finalHp;
                case UnitParamType.HpPercent:
                    return u.battle == null ? 0 : u.battle.hpPercent;
                default:
                    return 0;
            }
        }
    }
}
