using System;
using System.Collections.Generic;

namespace valriren
{
    // GAME_UI
    public class GameUIData
    {
        /// <summary>
        /// 兵种ID
        /// </summary>
        public string id;

        /// <summary>
        /// 类型
        /// </summary>
        public string category;

        /// <summary>
        /// 类别
        /// </summary>
        public UIInfoType type;

        /// <summary>
        /// 血量
        /// </summary>
        public int Hp;

        /// <summary>
        /// 单位攻击力
        /// </summary>
        public int Atk;

        /// <summary>
        /// 对地攻击
        /// </summary>
        public int AtkGround;

        /// <summary>
        /// 对空攻击
        /// </summary>
        public int AtkSky;

        /// <summary>
        /// 攻击范围
        /// </summary>
        public int Range;

        /// <summary>
        /// 对地攻击范围
        /// </summary>
        public int RangeGround;

        /// <summary>
        /// 对空攻击范围
        /// </summary>
        public int RangeSky;

        /// <summary>
        /// 攻击间隔：毫秒
        /// </summary>
        public int AtkSpeed;

        /// <summary>
        /// 对地攻击间隔：毫秒
        /// </summary>
        public int AtkSpeedGround;

        /// <summary>
        /// 对空攻击间隔：毫秒
        /// </summary>
        public int AtkSpeedSky;

        /// <summary>
        /// 伤害力
        /// </summary>
        public int Damage;

        /// <summary>
        /// 伤害范围（内部范围）
        /// </summary>
        public int InnerDamage;

        /// <summary>
        /// 伤害范围（外侧范围）
        /// </summary>
        public int OuterDamage;

        /// <summary>
        /// 眩晕时间
        /// </summary>
        public int Vertigotime;

        /// <summary>
        /// 效果范围
        /// </summary>
        public int EffectRange;

        /// <summary>
        /// 移动速度
        /// </summary>
        public int MoveSpeed;

        /// <summary>
        /// 人口消耗
        /// </summary>
        public int Population;

        /// <summary>
        /// 生产时间
        /// </summary>
        public int ProductionTime;

        /// <summary>
        /// 消费
        /// </summary>
        public int Cost;

        /// <summary>
        /// 经验
        /// </summary>
        public int Exp;

        /// <summary>
        /// 分队技能开放等级
        /// </summary>
        public int UnitSkillLevel;

        /// <summary>
        /// 派兵次数
        /// </summary>
        public int SendTroopTimes;

        /// <summary>
        /// 实力
        /// </summary>
        public int Strength;

        /// <summary>
        /// 总兵数
        /// </summary>
        public int SoldierTotal;

        /// <summary>
        /// 派兵间隔：毫秒
        /// </summary>
        public int SendTroopInterval;

        /// <summary>
        /// 部队血量
        /// </summary>
        public int TroopHealth;

        /// <summary>
        /// 队伍造兵总量
        /// </summary>
        public int MakingTeamCount;

        /// <summary>
        /// 建筑资源上限，水晶
        /// </summary>
        public int CapacityCrystal;

        /// <summary>
        /// 建筑资源上限，钛
        /// </summary>
        public int CapacityTi;

        /// <summary>
        /// 建筑资源上限，钢材
        /// </summary>
        public int CapacitySteel;

        /// <summary>
        /// 建筑资源上限，铀
        /// </summary>
        public int CapacityUranium;

        /// <summary>
        /// 产量
        /// </summary>
        public int ProductionRateCrystal;

        /// <summary>
        /// 产量
        /// </summary>
        public int ProductionRateTi;

        /// <summary>
        /// 产量
        /// </summary>
        public int ProductionRateSteel;

        /// <summary>
        /// 产量
        /// </summary>
        public int ProductionRateUranium;

        /// <summary>
        /// 保护时间
        /// </summary>
        public int Protection;

        /// <summary>
        /// 治疗
        /// </summary>
        public int Treatment;

        /// <summary>
        /// 初始值
        /// </summary>
        public int InitialValue;

        /// <summary>
        /// 持续时间
        /// </summary>
        public int Duration;

        /// <summary>
        /// These three fields have no description. Their values come from JSON fields of the same
        /// name.
        /// </summary>
        public int UnlockTeamLeaderCount;

        public int UnlockSkillCount;

        public int MagicPoint;

        /// <summary>
        /// Rows keyed by three parts, id, category and type, for example "a#b#T#". The type part
        /// uses the enum name.
        /// </summary>
        private static Dictionary<string, GameUIData> mData;
        private static readonly string _CONFIG_PATH = "Config/GameUIConfig";

        public override string ToString()
        {
            return id + "#" + category + "#" + type;
        }
        /// <summary>
        /// Cached after the first read. bReload replaces the cache.
        /// </summary>
        public static Dictionary<string, GameUIData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<GameUIData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// All three arguments must match for a row to be found. If any part differs, or the load
        /// failed, the result is null.
        /// </summary>
        public static GameUIData Get(string _id, string _category, UIInfoType _type)
        {
            GetAll();
            return UtilConfig.Read(mData, _id, _category, _type);
        }
    }
}
