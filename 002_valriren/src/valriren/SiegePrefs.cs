/*
 * Persists game settings in Unity PlayerPrefs: integers, strings, per-level guide flags, the HP
 * bar, sound, music and language. Each setter writes its key and calls PlayerPrefs.Save at once.
 * The sound, music and language setters also push the new value into SoundManager, NGUITools or I2
 * localization. InitGameSettings reapplies the stored values to those systems, and Clear wipes
 * every key but writes the user secret back afterward.
 */
using UnityEngine;
using System.Text;

namespace valriren
{
    public static class SiegePrefs
    {
        public static void Clear()
        {
            // The device id and secret are read before DeleteAll so they can be saved again after
            // the wipe; nothing is restored when the secret is null or empty.
            var deviceId = UserIdentity.DeviceId;
            var secret = UserIdentity.Secret;
            PlayerPrefs.DeleteAll();
            if (!string.IsNullOrEmpty(secret))
            {
                UserIdentity.SaveSecret(deviceId, secret);
            }
        }

        /// <summary>
        /// The default is used only when the key is absent, so a stored 0 is still returned as 0.
        /// </summary>
        public static int Load(string key, int defaultValue)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetInt(key);
            }
            return defaultValue;
        }

        public static void Save(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        static string Load(string key, string defaultValue)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            return defaultValue;
        }

        static void Save(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }


        public static int GetSkillAmount(string skillId)
        {
            return 5;
        }

        public static void SaveSkillAmount(string skillId, int n)
        {
            Save("skill_Amount_" + skillId, n);
        }

        /// <summary>
        /// Holds the level last marked as seen through SaveLevelGuideFlag off iOS during this run;
        /// -1 means none has been marked.
        /// </summary>
        static int s_guide_lvl = -1;
        public static bool GetLevelGuideFlag(int lvl)
        {
            // Guide flags read as 1 (show) until saved as 0. Off iOS, any level other than
            // s_guide_lvl returns true without reading prefs. For example, after
            // SaveLevelGuideFlag(3), level 3 reads its stored 0 and returns false, while level 4
            // returns true even if it was saved earlier.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return Load("lvl_guide_" + lvl, 1) == 1;
            else
                return (s_guide_lvl != lvl || Load("lvl_guide_" + lvl, 1) == 1 );
        }

        public static void SaveLevelGuideFlag(int lvl)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                Save("lvl_guide_" + lvl, 0);
            else
            {
                s_guide_lvl = lvl;
                Save("lvl_guide_" + lvl, 0);
            }

        }

        public static bool IsDifficultyNormal = true;

        const string kHpOn = "showhpbar";
        public static bool IsShowHp
        {
            get 
            {
                // Unlike sound and music, the HP bar counts as off when its key was never written.
                if (!PlayerPrefs.HasKey(kHpOn))
                {
                    return false;
                }
                return (PlayerPrefs.GetInt(kHpOn) == IntTrue);
            }
        }
        public static void ShowHp(bool b)
        {
            PlayerPrefs.SetInt(kHpOn, b?IntTrue:IntFalse);
            PlayerPrefs.Save();
        }

        const string kSoundOn = "soundOn";
        public static bool IsSoundOn
        {
            get 
            {
                if (!PlayerPrefs.HasKey(kSoundOn))
                {
                    return true;
                }
                return (PlayerPrefs.GetInt(kSoundOn) == IntTrue);
            }
        }
        public static void SoundOn(bool b)
        {
            PlayerPrefs.SetInt(kSoundOn, b?IntTrue:IntFalse);
            PlayerPrefs.Save();
            SoundManager.MuteSFX(!b);
            // The flag is read back from prefs rather than taken from b, so NGUITools gets the
            // value that was actually stored.
            NGUITools.isSoundOn = IsSoundOn;
        }

        const string kMusicOn = "musicOn";
        public static bool IsMusicOn
        {
            get 
            {
                if (!PlayerPrefs.HasKey(kMusicOn))
                {
                    return true;
                }
                return (PlayerPrefs.GetInt(kMusicOn) == IntTrue);
            }
        }
        public static void MusicOn(bool b)
        {
            PlayerPrefs.SetInt(kMusicOn, b?IntTrue:IntFalse);
            PlayerPrefs.Save();
            SoundManager.MuteMusic(!b);
        }

        const string kLanguage = "Language";
        public static string GetLanguage()
        {
            string lan = PlayerPrefs.GetString(kLanguage);
            // PlayerPrefs.GetString gives an empty string for a missing key, so the first call
            // writes the default language and also applies it to localization.
            if (string.IsNullOrEmpty(lan))
            {
                lan = SiegeConfig.LanguageName_Default;
                SetLanguage(lan);
            }
            return lan;
        }
        public static void SetLanguage(string lan)
        {
            PlayerPrefs.SetString(kLanguage, lan);
            PlayerPrefs.Save();

            I2.Loc.LocalizationManager.CurrentLanguage = lan;
        }

        /// <summary>
        /// Only a stored 1 reads as true; any other stored int counts as off.
        /// </summary>
        const int IntTrue = 1;
        const int IntFalse = 0;

        public static void InitGameSettings()
        {
            SoundManager.MuteSFX(!IsSoundOn);
            SoundManager.MuteMusic(!IsMusicOn);
            // The raw stored string is applied here with no fallback, so it stays empty until
            // GetLanguage or SetLanguage has stored one.
            I2.Loc.LocalizationManager.CurrentLanguage = PlayerPrefs.GetString(kLanguage);
            NGUITools.isSoundOn = IsSoundOn;
        }
    }
}
