/*
 * Computes the resource cost of an upgrade and how many diamonds would cover what the player
 * lacks, and shows those costs on screen. Cost arrays are indexed by ResourceType, so entry i is
 * the amount of (ResourceType)i, and entries at or below zero mean that type is not needed. Show,
 * PreCost and GetData run the same shortfall calculation. They differ in whether they open the buy
 * alert, pass the results to a callback, or return a CostData. IsEnough gives the yes/no form of
 * the same comparison.
 */
using valriren.UI;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
    public class UI_DB_CostRes : MonoBehaviour
    {
        /// <summary>
        /// Display slots, filled in order from index 0 with each resource type whose cost is
        /// positive.
        /// </summary>
        public UI_DB_CostResItem[] m_costItems;

        public UI_DB_CostRes ()
        {
        }

        public void Hide ()
        {
            for (int i = 0, n = m_costItems.Length; i < n; i++) {
                m_costItems [i].Hide ();
            }
        }

        public void SetCosts (int[] cost)
        {
            // Arrays shorter than SiegeConfig.ResourceTypeNumber are rejected, and the current
            // display is left untouched.
            if (cost == null || cost.Length < SiegeConfig.ResourceTypeNumber) {
                UniLog.LogError ("UI_DB_CostRes.SetCosts got cost array is wrong." + cost);
                return;
            }
            // Every slot is hidden first so items from a previous cost do not stay visible.
            Hide ();
            int idx = 0;
            ResourceType type;
            for (int i = 0, n = cost.Length; i < n; i++) {
                if (cost [i] > 0) {
                    type = (ResourceType)i;
                    // Each slot gets the type's icon, the required amount and the player's current
                    // stock of that type.
                    m_costItems [idx].Show (SiegeConfig.ResourcesInfo [type].icon, cost [i], GameMgr.Data.userAsset.GetResource (type));
                    idx++;
                    if (idx > m_costItems.Length) {
                        UniLog.LogErrorFormat ("res cost types > {0}", m_costItems.Length);
                        break;
                    }
                }
            }
            Vector3 localPos = transform.localPosition;
            // The panel moves up 20 units for each shown item after the first: three items give y
            // = 40, one gives 0 and none gives -20.
            localPos.y = (idx - 1) * 20.0f;
            transform.localPosition = localPos;
        }

        public static void Show (BaseUnit b, int lvl, string tip, System.Action<int> yesCallback)
        {
            Show (b, lvl, tip, yesCallback, null);
        }

        /// <summary>
        /// The adjusted costs and diamond total are stored in b.cacheData before the branch, so
        /// they are in place when yesCallback runs. If nothing has to be bought, yesCallback runs
        /// at once with 0; otherwise UI_AlertBuy opens with the shortfall list. A missing level
        /// cost logs an error and calls noCallback when one is given.
        /// </summary>
        public static void Show (BaseUnit b, int lvl, string tip, System.Action<int> yesCallback, System.Action noCallback)
        {
            int[] cost = b.LevelCost (lvl);
            if (cost == null) {
                UniLog.LogError ("LevelData is NULL. unitID:" + b.unitID);
                if (noCallback != null) {
                    noCallback ();
                }
                return;
            }

            int totalDiamond = 0;
            List<int> resCost = new List<int> ();
            List<UI.BuyResourceItem> buyResItems = new List<UI.BuyResourceItem> ();
            for (int i = 0, n = cost.Length; i < n; i++) {
                if (cost [i] <= 0) {
                    resCost.Add (cost [i]);
                } else {
                    // Example: cost [0, 500, 200] with stocks of 300 and 400 for types 1 and 2
                    // gives a shortfall of 200 for type 1. resCost becomes [0, 300, 200], and the
                    // diamonds equal UtilDiamond.CostOfRes(type 1, 200).
                    int buyRes = cost [i] - GameMgr.Data.userAsset.GetResource ((ResourceType)i);
                    if (buyRes > 0) {
                        buyResItems.Add (new UI.BuyResourceItem ((ResourceType)i, buyRes));
                        // When the player is short, the resource part is capped at the current
                        // stock, and diamonds pay for the rest.
                        resCost.Add (GameMgr.Data.userAsset.GetResource ((ResourceType)i));
                        totalDiamond += UtilDiamond.CostOfRes ((ResourceType)i, buyRes);
                    } else {
                        resCost.Add (cost [i]);
                    }
                }
            }
            b.cacheData.cost = resCost;
            b.cacheData.diamond = totalDiamond;

            if (totalDiamond > 0) {
                UI_AlertBuy.Show (tip, buyResItems, yesCallback, noCallback);
            } else {
                yesCallback (0);
            }
        }

        /// <summary>
        /// Runs the same calculation as Show but writes nothing to b.cacheData and opens no UI. The
        /// callback receives the diamonds, the shortfall items and the adjusted costs, in that
        /// order. If the level has no cost, it only logs and returns, so the callback is not
        /// called.
        /// </summary>
        public static void PreCost (BaseUnit b, int lvl, System.Action<int, List<UI.BuyResourceItem>, List<int>> callback)
        {
            int[] cost = b.LevelCost (lvl);
            if (cost == null) {
                UniLog.LogError ("LevelData is NULL. unitID:" + b.unitID);
                return;
            }

            int totalDiamond = 0;
            List<int> resCost = new List<int> ();
            List<UI.BuyResourceItem> buyResItems = new List<UI.BuyResourceItem> ();
            for (int i = 0, n = cost.Length; i < n; i++) {
                if (cost [i] <= 0) {
                    resCost.Add (cost [i]);
                } else {
                    int buyRes = cost [i] - GameMgr.Data.userAsset.GetResource ((ResourceType)i);
                    if (buyRes > 0) {
                        buyResItems.Add (new UI.BuyResourceItem ((ResourceType)i, buyRes));
                        resCost.Add (GameMgr.Data.userAsset.GetResource ((ResourceType)i));
                        totalDiamond += UtilDiamond.CostOfRes ((ResourceType)i, buyRes);
                    } else {
                        resCost.Add (cost [i]);
                    }
                }
            }
            callback (totalDiamond, buyResItems, resCost);
        }

        public static CostData GetData (List<int> cost)
        {
            return GetData (cost.ToArray ());
        }

        public static CostData GetData (int[] cost)
        {
            int totalDiamond = 0;
            List<int> resCost = new List<int> ();
            for (int i = 0, n = cost.Length; i < n; i++) {
                if (cost [i] <= 0) {
                    resCost.Add (cost [i]);
                } else {
                    int buyRes = cost [i] - GameMgr.Data.userAsset.GetResource ((ResourceType)i);
                    if (buyRes > 0) {
                        resCost.Add (GameMgr.Data.userAsset.GetResource ((ResourceType)i));
                        totalDiamond += UtilDiamond.CostOfRes ((ResourceType)i, buyRes);
                    } else {
                        resCost.Add (cost [i]);
                    }
                }
            }
            return new CostData (totalDiamond, resCost);
        }

        /// <summary>
        /// Null gives false and an empty array gives true. Entries at or below zero are skipped, so
        /// only a positive cost above the current stock makes the result false.
        /// </summary>
        public static bool IsEnough (int[] cost)
        {
            if (cost == null) {
                return false;
            }

            for (int i = 0, n = cost.Length; i < n; i++) {
                if (cost [i] <= 0)
                    continue;
                if (cost [i] > GameMgr.Data.userAsset.GetResource ((ResourceType)i)) {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Pairs the diamonds needed to cover a shortfall with the per-type amounts that would be taken
    /// from stock.
    /// </summary>
    public struct CostData
    {
        public List<int> res;
        public int diamond;

        public CostData (int diamond, List<int> res)
        {
            this.diamond = diamond;
            this.res = res;
        }
    }
}
