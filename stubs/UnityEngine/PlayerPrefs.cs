// Stand-in for UnityEngine.PlayerPrefs: int and string settings kept in the file PlayerPrefs.txt of the persistent-data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        /// <summary>The settings, read from the file on first use: one "key value" line each, both escaped.</summary>
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int space = line.IndexOf(' ');
                            if (space > 0)
                            {
                                s_Values[Uri.UnescapeDataString(line.Substring(0, space))] = Uri.UnescapeDataString(line.Substring(space + 1));
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        /// <summary>Forgets the values read, so that the next use reads the file again.</summary>
        internal static void Reload()
        {
            s_Values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            string value;
            int result;
            // Ints are kept as text beside strings, so after SetString("k", "5") GetInt("k") gives
            // 5 here, while Unity keeps the two types apart and gives 0; likewise GetString after
            // SetInt gives the digits here and "" in Unity.
            return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(pair.Value));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }
    }
}
