/*
 * Holds numbered entries that pair a map ID with a power value and a random seed. The entries are
 * read once from config into a static dictionary and fetched by index.
 */
using System;
using System.Collections.Generic;

namespace valriren
{
    // RANDOM_PVE_SPECIALDATA
    public class RandomPVESpecialDataData
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Index;

        /// <summary>
        /// 地图
        /// </summary>
        public string MapId;

        /// <summary>
        /// 战力
        /// </summary>
        public int Mighty;

        /// <summary>
        /// 随机种子
        /// </summary>
        public int Seed;

        private static Dictionary<string, RandomPVESpecialDataData> mData;
        private static readonly string _CONFIG_PATH = "Config/RandomPVESpecialDataConfig";

        /// <summary>
        /// Returns the index alone, the same value Get uses to build its key.
        /// </summary>
        public override string ToString()
        {
            return Index + "";
        }
        public static Dictionary<string, RandomPVESpecialDataData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<RandomPVESpecialDataData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Index 3 is looked up as "3#". A missing index, or a failed load, gives null.
        /// </summary>
        public static RandomPVESpecialDataData Get(int _index)
        {
            GetAll();
            return UtilConfig.Read(mData, _index);
        }
    }
}
