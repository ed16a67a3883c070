/*
 * Keeps the raw rows of a level CSV in memory, keyed by their index in the split text. The rows
 * are loaded lazily through EasyCsv's callback overload the first time any member needs them.
 * Clear drops the cache so the next call reloads the file.
 */
using System.Collections.Generic;

namespace valriren
{
    public static class LevelConfigDataSource
    {
        const string _CONFIG_FILE = "Config/LevelConfig";

        private static int mMainLimit;
        public static int MainLimit
        {
            get
            {
                // A positive cached limit is returned directly. Otherwise the first read also
                // loads the CSV as a side effect.
                if (mMainLimit > 0)
                {
                    return mMainLimit;
                }

                if (mCsvItems == null)
                {
                    mCsvItems = new Dictionary<int, string[]>();
                    EasyCsv.Load(_CONFIG_FILE, Add);
                }

                return mMainLimit;
            }
        }
        static Dictionary<int, string[]> mCsvItems;

        /// <summary>
        /// Resetting both fields makes the next MainLimit, GetAllLevelID or Read call load the file
        /// again.
        /// </summary>
        public static void Clear()
        {
            mMainLimit = 0;
            mCsvItems = null;
        }

        public static string[] GetAllLevelID()
        {
            if (mCsvItems == null)
            {
                mCsvItems = new Dictionary<int, string[]>();
                EasyCsv.Load(_CONFIG_FILE, Add);
            }

            List<string> list = new List<string>();
            var itemcount = mCsvItems.Count;
            var keys = new List<int>(mCsvItems.Keys);
            keys.Sort();
            // Rows are stored under split indices that skip blank entries, so they are read
            // through the sorted keys in index order.
            for (int i = 0; i < itemcount; i++)
            {
                var cell = mCsvItems[keys[i]];
                // The first cell of each row is taken as the level ID. This includes row 0, the
                // file's first line, because the callback loader treats no line as a header.
                var key = cell[0];
                if (!string.IsNullOrEmpty(key))
                {
                    list.Add(key);
                }
            }
            return list.ToArray();
        }

        public static string[] Read(int row)
        {
            if (mCsvItems == null)
            {
                mCsvItems = new Dictionary<int, string[]>();
                EasyCsv.Load(_CONFIG_FILE, Add);
            }

            // Row numbers are split-array indices. With CRLF line breaks the second line of the
            // file is row 2, not 1, and a row that was blank or had no comma is absent, so it
            // returns null.
            if (!mCsvItems.ContainsKey(row))
            {
                return null;
            }
            return mCsvItems[row];
        }

        static void Add(string[] values, int row)
        {
            if (mCsvItems.ContainsKey(row))
            {
                return;
            }
            mCsvItems.Add(row, values);
        }
    }
}
