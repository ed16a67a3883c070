// Stand-in for I2 Localization's LocalizationManager: keeps the current language and translates terms from the "I2Languages" text asset in Resources when there is one (CSV: Key, Type, Desc, then one column per language).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string mCurrentLanguage = string.Empty;
        static List<string> mLanguages;
        static Dictionary<string, string[]> mTerms;

        public static string CurrentLanguage
        {
            get { return mCurrentLanguage; }
            // Only stores the name here; I2 Localization's setter also checks the name against the
            // languages its sources support and relocalizes everything when the language changes,
            // which this stub does not do.
            set { mCurrentLanguage = value ?? string.Empty; }
        }

        /// <summary>
        /// The term in the current language; null when the term or the language is not in the source.
        /// </summary>
        public static string GetTermTranslation(string term)
        {
            LoadSource();
            string[] row;
            if (term == null || !mTerms.TryGetValue(term, out row))
            {
                return null;
            }
            int index = mLanguages.FindIndex(l => string.Equals(l, mCurrentLanguage, StringComparison.OrdinalIgnoreCase));
            return (index >= 0 && index < row.Length) ? row[index] : null;
        }

        static void LoadSource()
        {
            if (mTerms != null)
            {
                return;
            }
            mLanguages = new List<string>();
            mTerms = new Dictionary<string, string[]>();
            // This stub reads the terms from a CSV text asset, whereas I2 Localization's own
            // I2Languages resource is a language source asset, not a CSV TextAsset.
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
            {
                return;
            }
            List<List<string>> rows = ReadCsv(asset.text);
            if (rows.Count == 0)
            {
                return;
            }
            for (int i = 3; i < rows[0].Count; ++i)
            {
                mLanguages.Add(rows[0][i]);
            }
            for (int r = 1; r < rows.Count; ++r)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
                {
                    continue;
                }
                mTerms[row[0]] = row.Count > 3 ? row.GetRange(3, row.Count - 3).ToArray() : new string[0];
            }
        }

        /// <summary>
        /// Comma-separated rows; a quoted field may hold commas, line breaks and doubled quotes.
        /// </summary>
        static List<List<string>> ReadCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            System.Text.StringBuilder field = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; ++i)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        ++i;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n')
                {
                    row.Add(field.ToString().TrimEnd('\r'));
                    field.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString().TrimEnd('\r'));
                rows.Add(row);
            }
            return rows;
        }
    }
}
