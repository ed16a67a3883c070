/*
 * Holds the battle-time state of one team leader: whether it has been put in, whether it is
 * cooling down, its deployed team, its UI area and marker, and any rescued units. Cost and the
 * unit list are delegated to the wrapped TeamLeader.
 */
using System.Collections.Generic;
using UnityEngine;


namespace valriren
{
    [System.Serializable]
    public class TeamLeaderInBattle
    {
        /// <summary>
        /// 配置
        /// </summary>
        public TeamLeader teamleader;
        /// <summary>
        /// 上场过
        /// </summary>
        public bool putIn = false;

        /// <summary>
        /// 冷却中
        /// </summary>
        public bool IsCD = false;


        /// <summary>
        /// 上阵部队
        /// </summary>
        public Team team;

        /// <summary>
        /// 兵团上阵区域
        /// </summary>
        public UI_TeamPutInArea Area;

        /// <summary>
        /// 兵团放置于上阵区时的标记
        /// </summary>
        public GameObject HeadInArea;

        /// <summary>
        /// 解救的战士
        /// </summary>
        public List<Unit> UnitsRescued;

        public TeamLeaderInBattle(TeamLeader tl)
        {
            teamleader = tl;
        }

        /// <summary>
        /// 显示or隐藏兵团图标
        /// </summary>
        /// <param name="toShow"></param>
        public void ShowHeadInArea(bool toShow)
        {
            // Skips the call when the marker is missing or already in the requested state.
            if (HeadInArea && HeadInArea.activeSelf ^ toShow) //有为真第一,只有一个为真第二
            {
                HeadInArea.SetActive(toShow);
            }
        }

        /// <summary>
        /// 获取兵团的单位组成列表
        /// </summary>
        /// <returns></returns>
        public UnitIDEnum[] GetUnitsArray()
        {
            // Any assigned rescued-unit list, even an empty one, makes this return an empty array
            // instead of the leader's composition.
            if (UnitsRescued != null)
            {
                return new UnitIDEnum[0];
            }
            return teamleader.GetUnitsArray();
        }

        public void RecordInitUnits()
        {
            teamleader.RecordInitUnits(team);
        }

        public int Cost
        {
            get
            {
                return teamleader.Cost;
            }
        }
    }
}
