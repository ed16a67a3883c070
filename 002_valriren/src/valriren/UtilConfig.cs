/*
 * Shared helpers for the config classes. Key builds the lookup string, ReadAll and Read load a
 * config through ResourceDataReader.ReadJson as UTF-8, the dictionary Read overload does keyed
 * lookups, and GetUnitData caches UnitData by ID. Each data class calls ReadAll once to fill its
 * cache and the dictionary Read on every Get.
 */
using System.Collections.Generic;

namespace valriren
{
    public static class UtilConfig
    {
        private static Dictionary<int, UnitData> mUnitDataPool;

        private static readonly char KEY_SEP = '#';

        /// <summary>
        /// Each key's string form is followed by '#', so Key(7, 2) gives "7#2#". Stored dictionary
        /// keys must carry the same trailing '#', and a null key adds only the '#'.
        /// </summary>
        public static string Key(params object[] keys)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            string ret;

            try
            {
                for (int i = 0, icount = keys.Length; i < icount; i++)
                {
                    str.Append(keys[i]);
                    str.Append(KEY_SEP);
                }
                ret = str.ToString();
            }
            finally
            {
                str = null;
            }

            return ret;
        }

        public static Dictionary<string, T> ReadAll<T>(string path)
        {
            var ret = ZenneRex.DataManager.ResourceDataReader.ReadJson<Dictionary<string, T>>(path, System.Text.Encoding.UTF8);

            // A null result is logged and returned as is, which leaves the caller's cache null.
            if (ret == null)
            {
                UniLog.LogError("Load data config fail @path : " + path);
            }

            return ret;
        }

        public static T Read<T>(string path)
        {
            var ret = ZenneRex.DataManager.ResourceDataReader.ReadJson<T>(path, System.Text.Encoding.UTF8);

            if (ret == null)
            {
                UniLog.LogError("Load data config fail @path : " + path);
            }

            return ret;
        }

        /// <summary>
        /// Returns default(T), which is null for the data classes, when data is null or the key is
        /// absent.
        /// </summary>
        public static T Read<T>(Dictionary<string, T> data, params object[] keys)
        {
            if (data != null)
            {
                string key = Key(keys);
                if (data.ContainsKey(key))
                {
                    return data[key];
                }
            }
            return default(T);
        }

        public static UnitData GetUnitData(UnitIDEnum id)
        {
            if (mUnitDataPool == null)
            {
                mUnitDataPool = new Dictionary<int, UnitData>();
            }

            int key = (int)id;
            // The first result for an ID is cached, even null, and returned on every later call
            // without asking UnitData again.
            if (!mUnitDataPool.ContainsKey(key))
            {
                mUnitDataPool.Add(key, UnitData.Get(id));
            }

            return mUnitDataPool[key];
        }

        /// <summary>
        /// Uses the first cost element. A null or empty array throws.
        /// </summary>
        public static int Cost(this UnitLevelData data)
        {
            return data.Cost[0];
        }

        public static int UpCost(this UnitLevelData data)
        {
            return data.UpCost[0];
        }
    }
}
