/*
 * Stores named game parameters as raw text with a type label, loaded once from config and fetched
 * by ID. Nothing here converts Value according to Type, so the text is returned exactly as read.
 */
using System;
using System.Collections.Generic;

namespace valriren
{
    // GAME_PARAMETER
    public class GameParameterData
    {
        /// <summary>
        /// 参数目的
        /// </summary>
        public string ID;

        /// <summary>
        /// 类型 int flaot string
        /// </summary>
        public string Type;

        /// <summary>
        /// 参数值
        /// </summary>
        public string Value;

        private static Dictionary<string, GameParameterData> mData;
        private static readonly string _CONFIG_PATH = "Config/GameParameterConfig";

        public override string ToString()
        {
            return ID;
        }
        public static Dictionary<string, GameParameterData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<GameParameterData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// The key is the ID plus '#'. An unknown ID, or a failed load, gives null.
        /// </summary>
        public static GameParameterData Get(string _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
