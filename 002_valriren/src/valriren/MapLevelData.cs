using System;
using System.Collections.Generic;

namespace valriren
{
    // 关卡列表
    // MAP_LEVEL
    public class MapLevelData
    {
        public const int LEVEL_Normal = 0;
        public const int LEVEL_Hero = 1;
        public const int LEVEL_Resource = 2;
        public const int LEVEL_Branch = 3;

        /// <summary>
        /// 关卡ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 区域ID
        /// </summary>
        public int Area;

        /// <summary>
        /// 地图类型：1.常规关卡  2.探索关卡  3.冒险关卡  4. PVP  5. 教学关卡
        /// </summary>
        public int Type;

        /// <summary>
        /// 地图名称ID
        /// </summary>
        public string MapName;

        /// <summary>
        /// 前置关卡
        /// </summary>
        public int PreviousLevel;

        /// <summary>
        /// 关卡解锁等级
        /// </summary>
        public int Levelrequired;

        /// <summary>
        /// 解锁节点坐标
        /// </summary>
        public int[] UnlockPoints;

        /// <summary>
        /// 显示关卡位置区域
        /// </summary>
        public int[] ShowAeras;

        /// <summary>
        /// 任务奖励ID
        /// </summary>
        public int RewardID;

        /// <summary>
        /// 研究所战斗单位数量上限
        /// </summary>
        public int LimitUnit;

        /// <summary>
        /// 共享总兵人口上限
        /// </summary>
        public int MaxLeaderCount;

        /// <summary>
        /// 动画/背景
        /// </summary>
        public string[] Animation;

        /// <summary>
        /// Rows keyed by the numeric ID followed by '#', for example "101#".
        /// </summary>
        private static Dictionary<string, MapLevelData> mData;
        private static readonly string _CONFIG_PATH = "Config/MapLevelConfig";

        public override string ToString()
        {
            return ID + "";
        }
        /// <summary>
        /// Cached after the first read. bReload replaces the cached table.
        /// </summary>
        public static Dictionary<string, MapLevelData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<MapLevelData>(_CONFIG_PATH);
            }
            return mData;
        }

        /// <summary>
        /// The int ID is formatted as plain digits in the key. Returns null when the ID is unknown.
        /// </summary>
        public static MapLevelData Get(int _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
