using System.Collections.Generic;

namespace valriren
{
    // BUILDING_TRAP_LEVEL
    public class BuildingTrapLevelData
    {
        /// <summary>
        /// 建筑陷阱ID
        /// </summary>
        public UnitIDEnum ID;

        /// <summary>
        /// 建筑陷阱等级
        /// </summary>
        public int Level;

        /// <summary>
        /// 最大等级
        /// </summary>
        public int MaxLevel;

        /// <summary>
        /// 血量
        /// </summary>
        public float Hp;

        /// <summary>
        /// 攻击力
        /// </summary>
        public float Atk;

        /// <summary>
        ///  攻击力第二组 用于大地雷，范围伤害类型的
        /// </summary>
        public float Atk2;

        /// <summary>
        /// 眩晕时间
        /// </summary>
        public float Vertigotime;

        /// <summary>
        /// 消耗
        /// </summary>
        public int[] Cost;

        /// <summary>
        /// 升级消耗
        /// </summary>
        public int[] UpCost;

        /// <summary>
        /// 升级时间
        /// </summary>
        public int UpTime;

        /// <summary>
        /// 前往建造需要的建筑id
        /// </summary>
        public UnitIDEnum LimitBuildingID;

        /// <summary>
        /// 前往建造需要建筑等级id
        /// </summary>
        public int LimitBuildingLevel;

        /// <summary>
        /// 提供经验
        /// </summary>
        public int Exp;

        /// <summary>
        /// Rows keyed by UtilConfig.Key of the ID and level, each followed by '#', for example
        /// "X#3#" for ID X at level 3. The JSON keys must match this form or lookups return null.
        /// </summary>
        private static Dictionary<string, BuildingTrapLevelData> mData;
        private static readonly string _CONFIG_PATH = "Config/BuildingTrapLevelConfig";

        public override string ToString()
        {
            return ID + "#" + Level;
        }
        /// <summary>
        /// Loads the table once and caches it. Passing bReload rereads the resource and replaces
        /// the cache, so references obtained earlier keep the old rows.
        /// </summary>
        public static Dictionary<string, BuildingTrapLevelData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<BuildingTrapLevelData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Defaults to level 1. Returns null when no row exists for that ID and level.
        /// </summary>
        public static BuildingTrapLevelData Get(UnitIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, 1);
        }
        /// <summary>
        /// Builds the key from the enum's name, so renaming an enum member breaks the match with
        /// the JSON keys.
        /// </summary>
        public static BuildingTrapLevelData Get(UnitIDEnum _id, int _level)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, _level);
        }
    }
}
