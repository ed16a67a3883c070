using System;
using System.Collections.Generic;

namespace valriren
{
    // PLAYER_SKILL
    public class PlayerSkillData
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public SkillIDEnum ID;

        /// <summary>
        /// 技能类型
        /// </summary>
        public int Type;

        /// <summary>
        /// Level and CD have no description. They are filled from JSON fields of the same name.
        /// </summary>
        public int Level;

        public float CD;

        /// <summary>
        /// 技能奉献时间
        /// </summary>
        public float GuideTime;

        /// <summary>
        /// 目标选择类型
        /// </summary>
        public int Target;

        /// <summary>
        /// 伤害范围
        /// </summary>
        public float Scope;

        /// <summary>
        /// 是否误伤自己
        /// </summary>
        public int FriendFire;

        /// <summary>
        /// 伤害类型：1.对建筑伤害 2.对兵种伤害 3.对建筑及兵种均有效果
        /// </summary>
        public int DamageType;

        /// <summary>
        /// 效果类型：1.伤害 2.给自己加buff 3.给对方加buff
        /// </summary>
        public int EffectType;

        /// <summary>
        /// 伤害力
        /// </summary>
        public float Damage;

        /// <summary>
        /// BUFF类型
        /// </summary>
        public UnitIDEnum BuffID;

        /// <summary>
        /// BUFF类型对象：1.友方对象 2.敌方对象
        /// </summary>
        public int TargetType;

        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration;

        /// <summary>
        /// 初始值
        /// </summary>
        public int InitialValue;

        /// <summary>
        /// 增量
        /// </summary>
        public int Increment;

        /// <summary>
        /// 技能单位
        /// </summary>
        public UnitIDEnum CallId;

        /// <summary>
        /// 是否启用：1.启用 2禁用
        /// </summary>
        public int IsOpen;

        /// <summary>
        /// Keyed by the skill enum name alone, so there is one row per skill regardless of Level.
        /// </summary>
        private static Dictionary<string, PlayerSkillData> mData;
        private static readonly string _CONFIG_PATH = "Config/PlayerSkillConfig";

        public override string ToString()
        {
            return ID + "";
        }
        /// <summary>
        /// Cached after the first read. bReload replaces the cache.
        /// </summary>
        public static Dictionary<string, PlayerSkillData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<PlayerSkillData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// Returns null when the skill has no row.
        /// </summary>
        public static PlayerSkillData Get(SkillIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
