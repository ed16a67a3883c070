/*
 * Shows the non-zero resource costs of an action as cells under m_tGrid, flagging each cost the
 * player cannot afford. ShowResItem pairs a display resource type with an amount. Show reads the
 * player's current amounts and keeps only cost entries above zero. It then reuses existing grid
 * children, creates new cells from a prefab when more are needed, and destroys leftover children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class ShowResItem
    {
        public ShowResType type;
        public int count;
        public ShowResItem(ShowResType type, int count)
        {
            this.type = type;
            this.count = count;
        }
    }

    /// <summary>
    /// 显示多种资源消耗的UI，目前主要用于建造
    /// </summary>
    public class UI_CostRes : MonoBehaviour
    {
        public Transform m_tGrid;

        /// <summary>
        /// 根据消耗显示相应的资源图标和数量
        /// </summary>
        /// <param name="isShow"></param>
        /// <param name="cost"></param>
        public void Show(bool isShow, int[] cost)
        {
            if (!isShow)
            {
                gameObject.SetActive(isShow);
                return;
            }

            // The cost array is indexed by resource type and must hold at least
            // SiegeConfig.ResourceTypeNumber entries; otherwise it logs an error and leaves the UI
            // as it was.
            if (cost == null || cost.Length < SiegeConfig.ResourceTypeNumber)
            {
                UniLog.LogError("UI_DB_CostRes.SetCosts got cost array is wrong." + cost);
                return;
            }
            gameObject.SetActive(true);

			//----- 从资源管理器取得资源数
            List<ShowResItem> all = new List<ShowResItem>();
            // Builds held amounts for the first five display types by index, so all[i] lines up
            // with cost[i].
            for (int i = 0, max = 5; i < max; i++)
            {
				ShowResType type = (ShowResType)i;

                // Time is given int.MaxValue as the held amount, so a time cost is never flagged
                // as lacking.
                if (type == ShowResType.Time)
                {
                    //Time比较特殊
                    all.Add(new ShowResItem(ShowResType.Time, int.MaxValue));
                }
                else
                {
                    all.Add(new ShowResItem(type, GameMgr.Data.userAsset.GetResource((ResourceType)type)));
                }
            }

            //----- 重整Cost以便与实际资源对应，因为花费为0的资源不需要显示
            List<ShowResItem> needs = new List<ShowResItem>();
            List<ShowResItem> having = new List<ShowResItem>();
            for(int i = 0, max = cost.Length; i < max; i++)
            {
                // Zero costs are dropped, and needs and having are filled together so the same
                // index refers to the same resource in both.
                if(cost[i] > 0)
                {
                    needs.Add(new ShowResItem((ShowResType)i, cost[i]));
                    having.Add(all[i]);
                }
            }
			
            //----- 根据个数显示图标
			int chN = m_tGrid.childCount;
			List<Transform> todes = new List<Transform>();
			// Looping to the larger of the two counts both fills cells and finds extras. For
			// example, two costs over a grid of three children reuse children 0 and 1 and mark
			// child 2 for removal.
			for(int i = 0, max = Mathf.Max(needs.Count, chN); i < max; i++)
            {
				if(i < needs.Count)
				{
					Transform ch;
					if(i < chN)
					{
						ch = m_tGrid.GetChild(i);
					}
					else
					{
						ch = UtilUI.AddChild(m_tGrid, "UI/Defense/UI_ResourceCell", false).transform;
					}
					
                    if (needs[i].type != having[i].type)
                    {
                        UniLog.LogWarning("Resource type mismatch: " + needs[i].type + " != " + having[i].type);
                        return;
                    }
                    // The third argument is true when the cost exceeds what the player holds.
                    ch.gameObject.GetComponent<UI_ResourceCell>().Show(true, needs[i], needs[i].count > having[i].count);
				}
                else
                {
					if(i < chN)
					{
						todes.Add(m_tGrid.GetChild(i));
					}
                }
            }
			//删除多余的
			for(int i = 0, max = todes.Count; i < max; i++)
			{
				Transform ch = todes[i];
				Destroy(ch.gameObject);
			}
        }
    }
}
