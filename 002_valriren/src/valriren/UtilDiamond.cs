/*
 * Converts time and resource amounts into diamond prices using per-key rates from DiamondData. The
 * key is "time" or a resource type's integer written as text. Cost divides the amount by the rate
 * and rounds up, and the building helper adds the time price to each resource price.
 */
using System;
using UnityEngine;

namespace valriren
{
    //用来处理钻石的一些费率概念
    public static class UtilDiamond
    {
        private static readonly string _TIME = "time";

        #region 费率
        public static float RateOfTime()
        {
            DiamondData rate = DiamondData.Get(_TIME);
            if (null == rate || rate.Rate <= 0)
            {
                return 0.0f;
            }
            return rate.Rate;
        }
        #endregion

        #region 消耗

        /// <summary>
        /// An amount of 0 or less, or a missing or non-positive rate, costs nothing. For example,
        /// 250 at rate 100 gives 2.5, which rounds up to 3.
        /// </summary>
        private static int Cost(int amount, string key)
        {
            if (amount <= 0)
            {
                return 0;
            }

            DiamondData data = DiamondData.Get(key);
            if (null == data || data.Rate <= 0)
            {
                return 0;
            }
            return Mathf.CeilToInt(amount / data.Rate);
        }
        public static int CostOfTime(int amount)
        {
            return Cost(amount, _TIME);
        }
        public static int CostOfRes(ResourceType type, int amount)
        {
            return Cost(amount, ((int)type).ToString());
        }
        /// <summary>
        /// 计算立即升级某建筑所需钻石
        /// </summary>
        public static int CostOfBuildingDirectlyUpgrade(int[] cost, int time)
        {
            int total = CostOfTime(time);
            // A null cost array returns the largest int. Array index i is priced as ResourceType
            // i, and non-positive amounts are skipped.
            if (null == cost)
            {
                UniLog.LogError("cost array is NULL");
                return Int32.MaxValue;
            }

            int count = cost.Length;
            for (int i = 0; i < count; i++)
            {
                if (cost[i] > 0)
                {
                    total += CostOfRes((ResourceType) i, cost[i]);
                }
            }

            return total;
        }
        #endregion


        public static void ShowLack()
        {
            valriren.UI.Framework.UIAlert.ShowTip(UtilLocalization.GetDisplayName("Diamondbuy"),
         UtilLocalization.GetDisplayName("Diamondbuy_desc"),
         valriren.UI.Framework.AlertStyle.Normal);
        }
    }
}
