/*
 * Lists the maps that can appear for each power value, loaded once from config and fetched by that
 * value.
 */
using System.Collections.Generic;

namespace valriren
{
    // RANDOM_PVE_MAP
    public class RandomPVEMapData
    {
        /// <summary>
        /// 战力区间
        /// </summary>
        public int Mighty;

        /// <summary>
        /// 地图,可能刷出的地图(普通地图不明亮)
        /// </summary>
        public string[] Maps;

        private static Dictionary<string, RandomPVEMapData> mData;
        private static readonly string _CONFIG_PATH = "Config/RandomPVEMapConfig";

        public override string ToString()
        {
            return Mighty + "";
        }
        public static Dictionary<string, RandomPVEMapData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<RandomPVEMapData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Lookup is by exact value: 1500 is read as "1500#". A value that falls between two
        /// configured rows finds nothing and returns null.
        /// </summary>
        public static RandomPVEMapData Get(int _mighty)
        {
            GetAll();
            return UtilConfig.Read(mData, _mighty);
        }
    }
}
