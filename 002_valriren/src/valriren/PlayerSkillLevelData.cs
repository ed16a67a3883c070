/*
 * Holds per-level data for player skills: one row per skill and level, giving cost, effect values,
 * building prerequisite, experience and upgrade time. Rows are loaded once from config into a
 * static dictionary. Both Get overloads load it first, then look up the key UtilConfig.Key builds
 * from the skill ID and level.
 */
using System.Collections.Generic;

namespace valriren
{
    // PLAYER_SKILL_LEVEL
    public class PlayerSkillLevelData
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public SkillIDEnum ID;

        /// <summary>
        /// 最大等级
        /// </summary>
        public int MaxLevel;

        /// <summary>
        /// 等级
        /// </summary>
        public int Level;

        /// <summary>
        /// 消耗
        /// </summary>
        public int[] Cost;

        /// <summary>
        /// 持续时间
        /// </summary>
        public int Duration;

        /// <summary>
        /// 伤害
        /// </summary>
        public int Damage;

        /// <summary>
        /// 加速百分比
        /// </summary>
        public float Percent1;

        /// <summary>
        /// 减速百分比
        /// </summary>
        public float Percent2;

        /// <summary>
        /// 前置建筑ID
        /// </summary>
        public UnitIDEnum upgrade_limited_by_building_id;

        /// <summary>
        /// 前置建筑的最小等级
        /// </summary>
        public int upgrade_limited_by_building_level;

        /// <summary>
        /// 提供经验
        /// </summary>
        public int Exp;

        /// <summary>
        /// 升级时间
        /// </summary>
        public int UpTime;

        private static Dictionary<string, PlayerSkillLevelData> mData;
        private static readonly string _CONFIG_PATH = "Config/PlayerSkillLevelConfig";

        public override string ToString()
        {
            return ID + "#" + Level;
        }
        /// <summary>
        /// Without bReload a filled cache is returned as is. A null cache is read again, and
        /// bReload always reads again.
        /// </summary>
        public static Dictionary<string, PlayerSkillLevelData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<PlayerSkillLevelData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Defaults to level 1, so skill S is looked up as "S#1#".
        /// </summary>
        public static PlayerSkillLevelData Get(SkillIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, 1);
        }

        /// <summary>
        /// A level that has no row, such as one past MaxLevel, returns null.
        /// </summary>
        public static PlayerSkillLevelData Get(SkillIDEnum _id, int _level)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, _level);
        }
    }
}
