/*
 * Maps a string code to an extra-income rate, read once from config into a static dictionary and
 * fetched by code.
 */
using System.Collections.Generic;

namespace valriren
{
    // DIAMOND
    public class DiamondData
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string ID;

        /// <summary>
        /// 额外收益比例
        /// </summary>
        public float Rate;

        private static Dictionary<string, DiamondData> mData;
        private static readonly string _CONFIG_PATH = "Config/DiamondConfig";

        public override string ToString()
        {
            return ID;
        }
        public static Dictionary<string, DiamondData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<DiamondData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Code X is looked up as "X#". An unknown code, or a failed load, returns null.
        /// </summary>
        public static DiamondData Get(string _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
