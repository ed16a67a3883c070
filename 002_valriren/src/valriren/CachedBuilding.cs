/*
 * Holds one building's saved state: id, grid position, level, build or upgrade timing, and storage
 * values. It can be built empty or from the server Building model. Fields marked EasyJsonExclude,
 * including the outpost team, are left out of EasyJson serialization. The Start and finish methods
 * move state between Normal, Building and Upgrading and restamp buildStartAt.
 */
using System;
using System.Collections.Generic;
using ZenneRex;using ZenneRex.EasyJson;
using UnityEngine;

namespace valriren
{
    // 用于存放BaseUnit, 标识BaseUnit类型与等级
    [Serializable]
    public class CachedBuilding
    {
        public UnitIDEnum id; // 如 Defense_MG_1
        public int index;
        public int x;
        public int y;

        public DefenseBuildingState state;
        public DateTime buildStartAt; // 开始建造或升级的时间
        public int level;
        public DateTime lastCollect; // 上次收获时间
        public int storage; // LegacyStorage 


        /// <summary>
        /// Defaults to four zeros. The server constructor uses the same fallback when its list is
        /// null.
        /// </summary>
        public List<int> storages = new List<int>() { 0, 0, 0, 0 };

        OutpostTeam mTeam;

        /// <summary>
        /// A fresh entry has no id, index -1, level 1 and Normal state, with buildStartAt set to
        /// now.
        /// </summary>
        public CachedBuilding()
        {
            id = UnitIDEnum.None; // 对应DefenseUnitData中的地图物体名字.
            x = 0;
            y = 0;
            state = DefenseBuildingState.Normal;
            buildStartAt = UtilTime.Now;
            level = 1;
            index = -1;
        }
        public CachedBuilding(valriren.GameServer.Models.Building b)
        {
            id = (UnitIDEnum)b.id;
            index = b.index;
            x = b.x;
            y = b.y;
            state = (DefenseBuildingState)b.state;
            buildStartAt = b.buildStartAt;
            // Levels below 1 are raised to 1, so a server level of 0 becomes 1. The storages list
            // is shared with the server object, not copied.
            level = Mathf.Max(1, b.level);
            storage = b.storage;
            storages = b.storages == null ? new List<int>() { 0, 0, 0, 0 } : b.storages;
            lastCollect = b.lastCollect;
        }
        [EasyJsonExclude]
        public int totaltime;
        [EasyJsonExclude]
        public List<int> cost;
        [EasyJsonExclude]
        public int diamond;
        [EasyJsonExclude]
        public int capacity;

        /// <summary>
        /// Done and CancelUpgrade set the same fields. Both reset lastCollect as well as
        /// buildStartAt to now.
        /// </summary>
        public void Done()
        {
            state = DefenseBuildingState.Normal;
            buildStartAt = UtilTime.Now;
            lastCollect = UtilTime.Now;
        }
        public void CancelUpgrade()
        {
            state = DefenseBuildingState.Normal;
            buildStartAt = UtilTime.Now;
            lastCollect = UtilTime.Now;
        }
        /// <summary>
        /// t goes into totaltime, which is excluded from JSON. lastCollect is left unchanged.
        /// </summary>
        public void StartBuild(int t)
        {
            state = DefenseBuildingState.Building;
            buildStartAt = UtilTime.Now;
            totaltime = t;
        }
        public void StartUpgrade(int t)
        {
            state = DefenseBuildingState.Upgrading;
            buildStartAt = UtilTime.Now;
            totaltime = t;
        }

        [EasyJsonExclude]
        public OutpostTeam outpost
        {
            // A default OutpostTeam is created on first read, so this getter never returns null.
            get
            {
                if (null == mTeam)
                    mTeam = new OutpostTeam();
                return mTeam;
            }
            set
            {
                mTeam = value;
            }
        }
    }

}
