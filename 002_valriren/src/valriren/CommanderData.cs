/*
 * Holds one commander row per ID and level, loaded from config into a static dictionary the first
 * time it is needed. GetAll fills that cache through UtilConfig.ReadAll. Both Get overloads call
 * GetAll first, so a lookup never runs against an unloaded cache, and then look up the key that
 * UtilConfig.Key builds from the ID and level.
 */
using System.Collections.Generic;

namespace valriren
{
    // COMMANDER
    public class CommanderData
    {
        /// <summary>
        /// 名称
        /// </summary>
        public UnitIDEnum ID;

        /// <summary>
        /// 最大等级
        /// </summary>
        public int MaxLevel;

        /// <summary>
        /// 等级
        /// </summary>
        public int Level;

        /// <summary>
        /// 加成
        /// </summary>
        public float Value;

        /// <summary>
        /// 人口需求
        /// </summary>
        public float Population;

        /// <summary>
        /// 消耗1
        /// </summary>
        public int Cost;

        /// <summary>
        /// 消耗2
        /// </summary>
        public int Cost2;

        /// <summary>
        /// 消耗3
        /// </summary>
        public int Cost3;

        /// <summary>
        /// 前置建筑等级
        /// </summary>
        public int MiliAcademyLevel;

        /// <summary>
        /// Stays null until GetAll runs. If a load returns nothing it is null again, so the next
        /// GetAll tries the read once more.
        /// </summary>
        private static Dictionary<string, CommanderData> mData;
        private static readonly string _CONFIG_PATH = "Config/CommanderConfig";

        public override string ToString()
        {
            return ID + "#" + Level;
        }
        /// <summary>
        /// bReload forces a fresh read even when the cache is already filled. If that read yields
        /// null, the cache becomes null.
        /// </summary>
        public static Dictionary<string, CommanderData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<CommanderData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Without a level the lookup uses level 1, so ID X is looked up as "X#1#". A missing row
        /// returns null.
        /// </summary>
        public static CommanderData Get(UnitIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, 1);
        }
        public static CommanderData Get(UnitIDEnum _id, int _level)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, _level);
        }
    }
}
