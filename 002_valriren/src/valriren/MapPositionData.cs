/*
 * Holds map location rows. Each row ties a position ID to its area, an initial building type and
 * parameter, and a resource with level, factor and base storage. The table is read once from
 * config into a static dictionary.
 */
using System.Collections.Generic;

namespace valriren
{
    // MAP_POSITION
    public class MapPositionData
    {
        /// <summary>
        /// 地点ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 所属地图区域
        /// </summary>
        public int Area;

        /// <summary>
        /// 显示关卡级别
        /// </summary>
        public int Levelrequired;

        /// <summary>
        /// 初始化建筑类型
        /// </summary>
        public int InitType;

        /// <summary>
        /// 初始化参数
        /// </summary>
        public int Parameter;

        /// <summary>
        /// 有形的资源ID
        /// </summary>
        public UnitIDEnum ResourceID;

        /// <summary>
        /// 有形资源资源的等级
        /// </summary>
        public int ResourceLevel;

        /// <summary>
        /// 有形的资源倍率
        /// </summary>
        public int ResourceFactor;

        /// <summary>
        /// 基础储藏量
        /// </summary>
        public int Storage;

        /// <summary>
        /// Stays null until the first GetAll. It is null again after a load that returns nothing,
        /// so later calls try the read once more.
        /// </summary>
        private static Dictionary<string, MapPositionData> mData;
        private static readonly string _CONFIG_PATH = "Config/MapPositionConfig";

        public override string ToString()
        {
            return ID + "";
        }
        public static Dictionary<string, MapPositionData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<MapPositionData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// A position is looked up by its integer ID plus '#', e.g. 12 becomes "12#". A missing ID
        /// returns null.
        /// </summary>
        public static MapPositionData Get(int _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
