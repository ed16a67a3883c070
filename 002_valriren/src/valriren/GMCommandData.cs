/*
 * Reads GM command rows from config into a static dictionary on first access and returns one by
 * its string code.
 */
using System;
using System.Collections.Generic;

namespace valriren
{
    // GMCOMMAND
    public class GMCommandData
    {
        /// <summary>
        /// gm指令编码
        /// </summary>
        public string ID;

        /// <summary>
        /// 指令类型
        /// </summary>
        public int Type;

        /// <summary>
        /// Named values for the Type field: Set is 0 and Input is 1. Nothing here checks that a row
        /// uses one of them.
        /// </summary>
        public static class CommandType
        {
            public const int Set = 0;
            public const int Input = 1;
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description;

        private static Dictionary<string, GMCommandData> mData;
        private static readonly string _CONFIG_PATH = "Config/GMCommandConfig";

        public override string ToString()
        {
            return ID;
        }
        public static Dictionary<string, GMCommandData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<GMCommandData>(_CONFIG_PATH);
            }
            return mData;
        }
        public static GMCommandData Get(string _id)
        {
            GetAll();
            // Code X is looked up as "X#". An unknown code, or a failed load, returns null.
            return UtilConfig.Read(mData, _id);
        }
    }
}
