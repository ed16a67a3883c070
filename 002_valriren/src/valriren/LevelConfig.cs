/*
 * Function:
 * 记录每一关的主题和描述
 * 记录默认可选战斗单位
 * 记录默认可选单位技能
 * 
 * */

using UnityEngine;
using valriren;

namespace valriren
{
    /// <summary>
    /// 上传到GameConfig
    /// 
    /// </summary>
    public class LevelConfig : MonoBehaviour
    {
        #region Field
        /// <summary>
        /// m_levelType is the only input to IsMain, which is true just for LevelType.Main.
        /// </summary>
        [Header("-------------------Basic Settings-------------------")]
        [Tooltip("If main, set level index, otherwise set level name.")]//主线或支线
        public LevelType m_levelType;
        public string LevelId;
        public string LevelName;
        [Header("-------------------Detail Settings-------------------")]
        public string Chapter;//章节
        /// <summary>
        /// contentTerm and awardTerm are I2 Localization term keys. UpdateTextWithLanguage looks
        /// them up and caches the translations in content and award. An empty term leaves the
        /// matching cached text untouched.
        /// </summary>
        public string contentTerm;//"StoryLine/Ch1-1/content";
        public string awardTerm;//"StoryLine/Ch1-1/award";
        private string content;//描述
        private string award;//获得奖励
        /// <summary>
        /// Language the cached texts were last translated for. It starts null, and string.Compare
        /// treats null as different from any non-null language, so the first read of Content or
        /// Award fetches the translations.
        /// </summary>
        private string currentLanguage;

        [Tooltip("The Element in the array :0 is Main Mission,1 is Branch Mission 1, 2 is Branch Mission 2")]
        public string[] m_MissionNameKeys;      // 主支线任务名称的I2 key

        [Header("-----------------Unit Settings--------------------")]
        [Range(0, 5)]
        [Tooltip("Units amount for level, it's value between 0 and 5.")]
        public int unitsMax = 1;//单位选择数量

        public UnitIDEnum[] OptionUnits;//可选单位ID
        public UnitIDEnum[] FixedUnits;//固定供应单位ID

        [Range(0, 4)]
        [Tooltip("Skills amount for level, it's value between 0 and 4.")]
        [Header("-----------------Skill Settings--------------------")]
        public int skillsMax = 1;//技能选择数量

        public SkillIDEnum[] OptionSkills;//可选技能
        public SkillIDEnum[] FixedSkills;//固定供应技能

        /// <summary>
        /// Reading first refreshes the cache if the current language differs from currentLanguage.
        /// A value assigned through the setter therefore lasts until the language changes, or
        /// across changes too when contentTerm is empty.
        /// </summary>
        public string Content 
        {
            get {
                UpdateTextWithLanguage();
                return this.content;
            }
            set {
                this.content = value;
            }
        }
        public string Award 
        {
            get {
                UpdateTextWithLanguage();
                return this.award;
            }
            set {
                this.award = value;
            }
        }

        void UpdateTextWithLanguage()
        {
            // The comparison ignores case, so only a real language change triggers the lookups;
            // repeated reads in the same language reuse the cache.
            if (string.Compare(currentLanguage, I2.Loc.LocalizationManager.CurrentLanguage, System.StringComparison.OrdinalIgnoreCase) != 0)
            {
                currentLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
                if (!string.IsNullOrEmpty(this.contentTerm))
                {
                    this.content = I2.Loc.LocalizationManager.GetTermTranslation(this.contentTerm);
                }
                if (!string.IsNullOrEmpty(this.awardTerm))
                {
                    this.award = I2.Loc.LocalizationManager.GetTermTranslation(this.awardTerm);
                }
            }

        }

        /// <summary>
        /// The continent transform. Standing for UILabel's father's transform.
        /// </summary>
        public Transform ContinentTransform { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is main.
        /// </summary>
        /// <value><c>true</c> if this instance is main; otherwise, <c>false</c>.</value>
        public bool IsMain
        {
            get
            {
                return m_levelType == LevelType.Main;
            }
        }

        /// <summary>
        /// True when both option arrays are empty, even if FixedUnits or FixedSkills hold entries.
        /// </summary>
        public bool SkipSelect
        {
            get
            {
                return OptionUnits.Length <= 0 && OptionSkills.Length <= 0;
            }
        }
        #endregion
    }
}
