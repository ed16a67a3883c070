using System.Collections.Generic;

namespace valriren
{
    // RANDOM_PVE_LEVEL
    public class RandomPVELevelData
    {
        /// <summary>
        /// 地图ID
        /// </summary>
        public string MapID;

        /// <summary>
        /// 地图名称
        /// </summary>
        public string MapName;

        /// <summary>
        /// 需要防御建筑类型
        /// </summary>
        public UnitIDEnum[] BuildingsRequired;

        /// <summary>
        /// 可用的防御建筑
        /// </summary>
        public UnitIDEnum[] Buildings;

        /// <summary>
        /// 地图防御建筑等级
        /// </summary>
        public int BuildingLevel;

        /// <summary>
        /// 地图防御建筑的最多数量
        /// </summary>
        public int BuildingMax;

        /// <summary>
        /// 地图防御建筑的最少数量
        /// </summary>
        public int BuildingMin;

        /// <summary>
        /// 需要的单位类型
        /// </summary>
        public UnitIDEnum[] UnitsRequred;

        /// <summary>
        /// 可用的单位
        /// </summary>
        public UnitIDEnum[] Units;

        /// <summary>
        /// 单位等级
        /// </summary>
        public int UnitsLevel;

        /// <summary>
        /// 资源类型
        /// </summary>
        public UnitIDEnum ResourceID;

        /// <summary>
        /// 资源等级
        /// </summary>
        public int ResourceLevel;

        /// <summary>
        /// 总兵等级
        /// </summary>
        public int TeamLeaderLevel;

        /// <summary>
        /// Rows keyed by MapID text + '#'.
        /// </summary>
        private static Dictionary<string, RandomPVELevelData> mData;
        private static readonly string _CONFIG_PATH = "Config/RandomPVELevelConfig";

        public override string ToString()
        {
            return MapID + "";
        }
        /// <summary>
        /// Cached after the first read. bReload rereads the resource.
        /// </summary>
        public static Dictionary<string, RandomPVELevelData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<RandomPVELevelData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// _mapid must match the key's text exactly, including case. Returns null otherwise.
        /// </summary>
        public static RandomPVELevelData Get(string _mapid)
        {
            GetAll();
            return UtilConfig.Read(mData, _mapid);
        }
    }
}
