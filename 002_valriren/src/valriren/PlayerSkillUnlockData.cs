/*
 * Maps each player skill to the main base level that unlocks it, read once from config into a
 * static dictionary.
 */
using System.Collections.Generic;

namespace valriren
{
    // PLAYER_SKILL_UNLOCK
    public class PlayerSkillUnlockData
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public SkillIDEnum ID;

        /// <summary>
        /// 要求解锁主基地等级
        /// </summary>
        public int UnlockMainLv;

        private static Dictionary<string, PlayerSkillUnlockData> mData;
        private static readonly string _CONFIG_PATH = "Config/PlayerSkillUnlockConfig";

        public override string ToString()
        {
            return ID + "";
        }
        public static Dictionary<string, PlayerSkillUnlockData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<PlayerSkillUnlockData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// The key is the skill enum's name plus '#'. A skill with no row, or a failed load,
        /// returns null.
        /// </summary>
        public static PlayerSkillUnlockData Get(SkillIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
