/*
 * Reorders a unit list ascending by distance to the search owner's agent, by HP or by HP percent,
 * and reverses it when invert is set. Its static HP comparers are also used by UnitFilter_Hp. The
 * distance comparer is an instance method because it reads owner.
 */
using System.Collections.Generic;
using ZenneRex.EasyJson;
using UnityEngine;


namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_Sort : UnitFilter
    {
        public enum SortParam { None, DistanceToAgent, HpPercent, Hp }

        public SortParam sortParam = SortParam.DistanceToAgent;

        public UnitFilter_Sort()
        {
            filterType = UnitFilterType.Sort;
        }

        public override string Info()
        {
            return string.Format("Sort By [{0}]", sortParam);
        }

        public override void ApplyFilter(ref List<BaseUnit> units, UnitSearch us2)
        {
            // owner has to be set before sorting because SortByDistance reads its agent.
            owner = us2;
            switch (sortParam)
            {
                case SortParam.DistanceToAgent:
                    units.Sort(SortByDistance);
                    break;
                case SortParam.Hp:
                    units.Sort(SortByHp);
                    break;
                case SortParam.HpPercent:
                    units.Sort(SortByHpPercent);
                    break;
            }
            // Reversal happens even under SortParam.None, so an inverted None filter just reverses
            // the incoming order.
            if (invert)
            {
                units.Reverse();
            }
        }

        public static int SortByHp(BaseUnit u1, BaseUnit u2)
        {
            // A null unit or missing battle compares as equal. List.Sort is not stable, so such
            // units, and true ties, can end up in any relative order.
            if (u1 == null || u2 == null || u1.battle==null || u2.battle==null)
            {
                return 0;
            }
            float finalHp1 = u1.battle.finalHp;
            float finalHp2 = u2.battle.finalHp;
            if (finalHp1 < finalHp2)
            {
                return -1;
            }
            else if (finalHp1 == finalHp2)
            {
                return 0;
            }
            return 1;
        }

        public static int SortByHpPercent(BaseUnit u1, BaseUnit u2)
        {
            if (u1 == null || u2 == null || u1.battle==null || u2.battle==null)
            {
                return 0;
            }
            float finalHpP1 = u1.battle.hpPercent;
            float finalHpP2 = u2.battle.hpPercent;
            if (finalHpP1 < finalHpP2)
            {
                return -1;
            }
            else if (finalHpP1 == finalHpP2)
            {
                return 0;
            }
            return 1;
        }

        public int SortByDistance(BaseUnit u1, BaseUnit u2)
        {
            // Without an owner agent, every pair compares as equal and the sort imposes no order.
            if (u1 == null || u2 == null || owner == null || owner.agent == null)
            {
                return 0;
            }
            Vector3 agentPos = owner.agent.transform.position;
            float d1 = Util2D.SqrDistance2DLogic(u1.transform.position,agentPos);
            float d2 = Util2D.SqrDistance2DLogic(u2.transform.position,agentPos);
            if (d1 < d2)
            {
                return -1;
            }
            else if (d1 == d2)
            {
                return 0;
            }
            return 1;
        }
    }
}
