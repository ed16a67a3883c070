using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Per-type cache of CSV tables. Each table is loaded once and never reloaded or cleared here.
    /// </summary>
    public static class DataSource
    {
        // type  :  数据类
        //      key : 行数据 key is param select.
        // 缓存 当前 content 的所有物体
        static Dictionary<Type, Dictionary<string, object>> mData;

        // T 要读取的 数据类
        // params 索引参数
        public static T Read<T>(params object[] keys) where T : CsvData, new()
        {
            // This can be null when the CSV has no header line.
            var items = GetAllItems<T>();
            if (items != null)
            {
                // Keys use EasyCsv's ',' separator, for example (1,2) gives "1,2,". Each key's
                // ToString must match the cell text.
                string key = EasyCsv.Key(keys);
                if (items.ContainsKey(key))
                {
                    return (T)items[key];
                }
            }
            return null;
        }

        /// <summary>
        /// dict : key is param select.
        /// </summary>
        public static Dictionary<string, object> GetAllItems<T>() where T : CsvData, new()
        {
            // The cache is created lazily on first use.
            if (mData == null)
            {
                mData = new Dictionary<Type, Dictionary<string, object>>();
            }

            Type key = typeof(T);

            if (!mData.ContainsKey(key))
            {
                // A throwaway instance is made only to read the path, mode and key columns.
                var temp = new T();
                // A null result from a headerless file is cached too, so later reads keep
                // returning null.
                mData.Add(typeof(T), EasyCsv.Load<T>(temp.ConfigFilePath, temp.MultiMode, temp.Keys));
            }

            return mData[key];
        }
    }

    /// <summary>
    /// csv 字段必须和 数据类字段 一一对应
    /// 可用 enum 对应 string 
    /// </summary>
    public abstract class CsvData
    {
        /// <summary>
        /// client 的 path
        /// </summary>
        public abstract string ConfigFilePath
        {
            get;
        }

        /// <summary>
        /// primary key
        /// </summary>
        public abstract object[] Keys
        {
            get;
        }

        /// <summary>
        /// 多维数据模式
        /// </summary>
        public abstract bool MultiMode
        {
            get;
        }
    }
}
