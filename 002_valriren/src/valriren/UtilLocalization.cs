using System;
using I2.Loc;

namespace valriren
{
    /// <summary>
    /// The texts shown for ids and keys in the current language, from I2 Localization's terms:
    /// "Name/&lt;key&gt;" for names, "Desc/&lt;key&gt;" for descriptions and the key itself for
    /// other content. A key without a translation shows as itself.
    /// </summary>
    public static class UtilLocalization
    {
        public const string NameCategory = "Name/";
        public const string DescCategory = "Desc/";

        public static string GetCurrentLanguage()
        {
            return LocalizationManager.CurrentLanguage;
        }

        public static string GetContent(string key)
        {
            return Translate(key, key);
        }

        public static string GetDisplayName(int key)
        {
            return GetDisplayName(key.ToString());
        }

        public static string GetDisplayName(string key)
        {
            return Translate(NameCategory + key, key);
        }

        public static string GetDisplayDesc(string key)
        {
            return Translate(DescCategory + key, key);
        }

        /// <summary>
        /// The name of an id (a unit, skill, leader …), by its enum name.
        /// </summary>
        public static string GetDisplayName(this Enum id)
        {
            return GetDisplayName(id.ToString());
        }

        public static string GetDisplayDesc(this Enum id)
        {
            return GetDisplayDesc(id.ToString());
        }

        private static string Translate(string term, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string text = LocalizationManager.GetTermTranslation(term);
            return string.IsNullOrEmpty(text) ? key : text;
        }
    }
}
