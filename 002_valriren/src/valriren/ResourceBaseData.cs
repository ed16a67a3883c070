/*
 * Holds one row of the resource base config and caches all rows of Config/ResourceBaseConfig in a
 * static string-keyed dictionary, loaded on first lookup. Rows are looked up by ID and level, with
 * level 1 as the default.
 */
using System.Collections.Generic;
namespace valriren
{
	public class ResourceBaseData
	{
		public int ID;
		public int Level;
		public int MaxLevel;
		public int Exp;
		public int Rescource;
		public string MapName;
		public TeamLeaderID[] TeamLeader;
		public int[] TeamLeaderLevel;
		public UnitIDEnum[] Unit;
		public int[] UnitLevel;
		public string[] Buildings;
		public int[] BuildingsLevel;
		public int ResourceFactor;
		public int Storage;
		static Dictionary<string, ResourceBaseData> mData;

		#region 对象基础方法

		/// <summary>
		/// Formats as ID#Level; for example, ID 5 at Level 2 gives "5#2".
		/// </summary>
		public override string ToString()
		{
			return ID.ToString() + "#" + Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/ResourceBaseConfig";

		/// <summary>
		/// Reads the config only when the cache is empty or bReload is true, and a reload replaces
		/// the whole dictionary.
		/// </summary>
		public static Dictionary<string, ResourceBaseData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<ResourceBaseData>(_CONFIG_PATH);			}
			return mData;
		}

		public static ResourceBaseData Get(int _id)
		{
			GetAll();
			return UtilConfig.Read<ResourceBaseData>(mData,
				_id,
				1
				);;
		}

		public static ResourceBaseData Get(int _id,int _level)
		{
			GetAll();
			return UtilConfig.Read<ResourceBaseData>(mData,
				_id,
				_level
				);;
		}
	}
}
