/*
 * Parses comma-separated text assets into dictionaries of typed objects by reflection. Load reads
 * the asset and takes its first line as column names. It pairs every later line with those names
 * and hands the pairs to FillData, which makes one object per row, or FillMultiData, which makes
 * one object per non-key column. Both fill public fields by name, convert text through
 * ConvertValue and store each object under an index built from the key columns' values. Key builds
 * the same index format for lookups, while the second Load overload skips all of this and passes
 * raw split lines to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// LLL模式
    /// FieldName1,FieldName2
    /// FieldValue1-1,FieldValue1-2
    /// FieldValue2-1,FieldValue2-2
    /// </summary>
    public static class EasyCsv
    {
        /// <summary>
        /// The text is split on each character of this string, so a CRLF break leaves an empty
        /// entry between lines, and the loops skip it.
        /// </summary>
        static readonly string LINE_SEP = "\r\n";
        /// <summary>
        /// Cells are split on every comma with no quoting, so a cell can never contain a comma
        /// itself.
        /// </summary>
        static readonly char COL_SEP = ',';
        public static readonly char LIST_SEP = '+';

        // like 'keys' join : 1,2,3,
        public static string Key(params object[] keys)
        {
            // Each key is followed by a comma, the same index format FillData builds: Key(5, 2)
            // gives "5,2,". No keys give an empty string, and a null key adds only its comma.
            string str = string.Empty;

            for (int i = 0, icount = keys.Length; i < icount; i++)
            {
                str += keys[i] + "" + COL_SEP;
            }

            return str;
        }

        /// <summary>
        /// T 为 客户端指定类型 
        /// 注意：客户端 类字段名 一定要和 前面的 字段名 一致啊！否则 无法匹配。
        /// filePath : pathRes
        /// multiMode : 多维模式
        /// keys : 要索引 的字段名
        /// </summary>
        public static Dictionary<string, object> Load<T>(string filePath, bool multiMode, params object[] keys) where T : new()
        {
            var source = AssetsMgr.Load<AssetText>(filePath);
            // split lines
            string[] lines = source.text.Split(LINE_SEP.ToCharArray());

            var lineCount = lines.Length;
            string nameLine = lines[0];

            if (string.IsNullOrEmpty(nameLine))
            {
                UniLog.LogError(filePath + " format error: no headers!!!");
                return null;
            }

            // split names
            string[] names = nameLine.Split(COL_SEP);

            Dictionary<string, object> ret = new Dictionary<string, object>();

            // The loop starts at 1 to pass over the header.
            for (int i = 1; i < lineCount; i++)
            {
                string line = lines[i];

                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // Lines without any comma are skipped, so a table with only one column yields no
                // rows at all.
                if (line.IndexOf(COL_SEP) < 0)
                {
                    continue;
                }

                // Pairs returns null when a line has a different number of cells than the header.
                // The fill methods then hit that null inside their try blocks, where the exception
                // is logged and the row is not added.
                Dictionary<string, string> values = Pairs(names, line.Split(COL_SEP));

                if (multiMode)
                {
                    FillMultiData<T>(values, ret, keys);
                }
                else
                {
                    FillData<T>(values, ret, keys);
                }
            }

            return ret;
        }

        /// <summary>
        /// 将未解析的字符串 数据装配进 T类
        /// </summary>
        public static void FillData<T>(Dictionary<string, string> values, Dictionary<string, object> dict
            , params object[] keys) where T : new()
        {
            // Any exception while building a row is caught and logged, so one bad row never stops
            // the rest of the load.
            try
            {
                // 要转化的 类实例
                var t = new T();
                var desiredType = typeof(T);
                // 选取 字段成员 FieldInfo
                var fis = desiredType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                // Only public instance fields are filled. Properties, private fields, and fields
                // with no matching header keep their defaults.
                for (int i = 0; i < fis.Length; i++)
                {
                    var key = fis[i].Name;
                    if (values.ContainsKey(key))
                    {
                        // The cell is raw text, so ConvertValue takes its string branch for
                        // numbers and its enum branch for enum fields.
                        fis[i].SetValue(t, ConvertValue(values[key], fis[i].FieldType));
                    }
                }

                // The index is the key columns' values in the order of keys, each followed by a
                // comma: keys {"ID","Level"} with cells 5 and 2 give "5,2,". A key name missing
                // from the header is skipped silently, which shortens the index.
                string index = string.Empty;

                for (int i = 0, icount = keys.Length; i < icount; i++)
                {
                    // Keys must be strings. Any other type fails this cast, so the row is logged
                    // and dropped.
                    string key = (string)keys[i];
                    if (values.ContainsKey(key))
                    {
                        index += values[key] + "" + COL_SEP;
                    }
                }

                // A repeated index makes Add throw, so the later row is logged and dropped while
                // the first one stays.
                dict.Add(index, t);
            }
            catch (Exception e)
            {
                UniLog.Log("Exception : " + e.Message);
            }
        }

        /// <summary>
        /// 将未解析的字符串 数据装配进 T类 多维
        /// </summary>
        public static void FillMultiData<T>(Dictionary<string, string> values, Dictionary<string, object> dict
            , params object[] keys) where T : new()
        {
            try
            {
                // The index is built exactly as in FillData, from the key columns only.
                string index = string.Empty;

                for (int i = 0, icount = keys.Length; i < icount; i++)
                {
                    string key = (string)keys[i];
                    if (values.ContainsKey(key))
                    {
                        index += values[key] + "" + COL_SEP;
                    }
                }

                // Each column that is not a key column becomes its own object, so a row with m
                // non-key columns yields m entries.
                foreach (var item in values)
                {
                    if (!IsKeyColumn(item.Key, keys))
                    {
                        // 要转化的 类实例
                        var t = new T();
                        var desiredType = typeof(T);
                        // 选取 字段成员 FieldInfo
                        var fis = desiredType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                        // Fields named after a header take that column's value, and every other
                        // field takes the current column's value. Example: header ID,Atk,Hp, keys
                        // {"ID"}, row 7,10,20 and a type with fields ID and Value. This gives
                        // entry "7,Atk," with ID 7 and Value from "10", and entry "7,Hp," with ID
                        // 7 and Value from "20".
                        for (int i = 0; i < fis.Length; i++)
                        {
                            var key = fis[i].Name;
                            if (values.ContainsKey(key))
                            {
                                fis[i].SetValue(t, ConvertValue(values[key], fis[i].FieldType));
                            }
                            else
                            {
                                fis[i].SetValue(t, ConvertValue(item.Value, fis[i].FieldType));
                            }
                        }

                        // A repeated composite index throws here, and the catch below logs it.
                        // Entries added earlier from the same row stay in the dictionary.
                        dict.Add(index + item.Key + "" + COL_SEP, t);
                    }
                }
            }
            catch (Exception e)
            {
                UniLog.Log("Exception : " + e.Message);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match of a column name against the key names. A non-string key
        /// makes the cast throw.
        /// </summary>
        static bool IsKeyColumn(string s, params object[] keys)
        {
            for (int i = 0, icount = keys.Length; i < icount; i++)
            {
                string key = (string)keys[i];
                if (s == key)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zips header names with one line's cells into a map from name to text. The two arrays
        /// must have equal lengths, or the result is null.
        /// </summary>
        static Dictionary<string, string> Pairs(string[] keys, string[] values)
        {
            if (keys == null || values == null)
            {
                UniLog.LogError("Pairs error: keys or values can't be NULL !!!");
                return null;
            }

            if (keys.Length != values.Length)
            {
                UniLog.LogError("Pairs error: keys'count != values'count !!!");
                return null;
            }

            var length = keys.Length;
            var dict = new Dictionary<string, string>();

            for (int i = 0; i < length; i++)
            {
                var key = keys[i];
                var value = values[i];

                // A repeated header name is logged, and only the value of its first column is
                // kept.
                if (dict.ContainsKey(key))
                {
                    UniLog.LogError(key + " include too many times. value:" + value);
                }
                else
                {
                    dict.Add(key, value);
                }
            }

            return dict;
        }

        // 客户端中 枚举变量 和 客户端变量 转换
        public static object ConvertValue(object value, Type desiredType)
        {
            if (value == null)
            {
                return null;
            }

            // Checks run in order: exact type, assignable type, the source-type branches, then the
            // enum branch. The enum branch is reached only when no earlier branch returned, so
            // text bound for an enum field passes the string branch without a match and lands
            // there.
            Type t = value.GetType();
            // same type
            if (t == desiredType)
            {
                return value;
            }

            // assign type
            if (desiredType.IsAssignableFrom(t))
            {
                return value;
            }

            // 转换 用法，需要自扩展
            if (t == typeof(string))
            {
                string s = (string)value;
                // Numeric text goes through UtilConvert. byte, short and ushort are plain casts of
                // the int result, so in the default unchecked context 300 becomes 44 as a byte.
                // long tries long.TryParse first and falls back to the int conversion.
                if (desiredType == typeof(int)) { return UtilConvert.ToInt(s); }
                else if (desiredType == typeof(byte)) { return (byte)UtilConvert.ToInt(s); }
                else if (desiredType == typeof(short)) { return (short)UtilConvert.ToInt(s); }
                else if (desiredType == typeof(ushort)) { return (ushort)UtilConvert.ToInt(s); }
                else if (desiredType == typeof(float)) { return UtilConvert.ToFloat(s); }
                else if (desiredType == typeof(long)) { long lv; return long.TryParse(s, out lv) ? lv : UtilConvert.ToInt(s); }
                else if (desiredType == typeof(TNet.ObsInt)) { return new TNet.ObsInt(UtilConvert.ToInt(s)); }
            }
            else if (t == typeof(int))
            {
                // Int sources are cast directly, narrowing or widening, with no rounding needed.
                if (desiredType == typeof(byte)) { return (byte)(int)value; }
                else if (desiredType == typeof(short)) { return (short)(int)value; }
                else if (desiredType == typeof(ushort)) { return (ushort)(int)value; }
                else if (desiredType == typeof(float)) { return (float)(int)value; }
                else if (desiredType == typeof(long)) { return (long)(int)value; }
                else if (desiredType == typeof(TNet.ObsInt)) { return new TNet.ObsInt((int)value); }
            }
            else if (t == typeof(float))
            {
                // Floats are rounded before narrowing, not truncated, so 2.5 becomes 3 and 2.4
                // becomes 2.
                if (desiredType == typeof(byte)) { return (byte)Round((float)value); }
                else if (desiredType == typeof(short)) { return (short)Round((float)value); }
                else if (desiredType == typeof(ushort)) { return (ushort)Round((float)value); }
                else if (desiredType == typeof(int)) { return Round((float)value); }
            }
            else if (t == typeof(long))
            {
                // A long converts only to int, by a plain cast.
                if (desiredType == typeof(int)) { return (int)((long)value); }
            }

            else if (t == typeof(TNet.ObsInt))
            {
                if (desiredType == typeof(int)) { return (int)((TNet.ObsInt)value); }
            }

            else if (t == typeof(Color32))
            {
                if (desiredType == typeof(Color))
                {
                    var c = (Color32)value;
                    // Channel bytes 0-255 scale to 0-1, e.g. 128 becomes about 0.502.
                    return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
                }
            }
            else if (t == typeof(Vector3))
            {
                if (desiredType == typeof(Color))
                {
                    var c = (Vector3)value;
                    // The three-argument Color constructor leaves alpha at 1.
                    return new Color(c.x, c.y, c.z);
                }
                else if (desiredType == typeof(Quaternion))
                {
                    // The vector is taken as Euler angles in degrees.
                    return Quaternion.Euler((Vector3)value);
                }
            }
            else if (t == typeof(Color))
            {
                if (desiredType == typeof(Quaternion))
                {
                    var c = (Color)value;
                    // The components are copied in r, g, b, a order into x, y, z, w.
                    return new Quaternion(c.r, c.g, c.b, c.a);
                }
                else if (desiredType == typeof(Rect))
                {
                    var c = (Color)value;
                    // r, g, b and a become x, y, width and height.
                    return new Rect(c.r, c.g, c.b, c.a);
                }
                else if (desiredType == typeof(Vector4))
                {
                    var c = (Color)value;
                    return new Vector4(c.r, c.g, c.b, c.a);
                }
            }
            // enum
            if (desiredType.IsEnum)
            {
                // An int is returned as is for an enum field; it is not turned into the enum type
                // here.
                if (t == typeof(int))
                {
                    return value;
                }

                if (t == typeof(string))
                {
                    String s = (String)value;
                    try
                    {
                        // Parsing is case-sensitive and accepts names or numeric text. Any failure
                        // returns 0 instead of throwing.
                        return Enum.Parse(desiredType, s);
                    }
                    catch (Exception )
                    {
                        return 0;
                    }
                }
            }

            // Every unhandled pair is logged and yields null, e.g. text headed for an array field.
            UniLog.LogError("Unable to convert " + t + " (" + value.ToString() + ") to " + desiredType);
            return null;
        }

        /// <summary>
        /// Rounds half up only for non-negative values. Because the cast truncates toward zero,
        /// -2.5 becomes -2 and -1.7 becomes -1.
        /// </summary>
        static int Round(float val)
        {
            return (int)(val + 0.5f);
        }

        /// <summary>
        /// 简单配置表处理 end
        /// </summary>
        public static void Load(string path, Action<string[], int> callback)
        {
            // Unlike Load<T>, no line is treated as a header. Every line with a comma, the first
            // one included, is split and passed to the callback with its index in the split array,
            // and that index counts the empty entries between CRLF breaks.
            var source = AssetsMgr.Load<AssetText>(path);
            string[] lines = source.text.Split(LINE_SEP.ToCharArray());

            for (int i = 0, ilen = lines.Length; i < ilen; i++)
            {
                string line = lines[i];

                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // Lines with no comma are skipped here as well, so their indices never reach the
                // callback.
                if (line.IndexOf(COL_SEP) < 0)
                {
                    continue;
                }

                // split values
                var values = line.Split(COL_SEP);
                callback(values, i);
            }
        }
    }
}
