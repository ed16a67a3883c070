/*
 * Holds the per-level values of a unit skill and caches Config/UnitSkillLevelConfig in a static
 * dictionary, read on first access. Lookups use unit ID and level.
 */
using System;
using System.Collections.Generic;
namespace valriren
{
	public class UnitSkillLevelData
	{
		public UnitIDEnum ID;
		public int MaxLevel;
		public int Level;
		public float CD;
		public int Range;
		public int Duration;
		public int Damage;
		public float Percent1;
		public float Percent2;
		static Dictionary<string, UnitSkillLevelData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString() + "#" + Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitSkillLevelConfig";

		public static Dictionary<string, UnitSkillLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitSkillLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Leaving out the level reads the level 1 row.
		/// </summary>
		public static UnitSkillLevelData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<UnitSkillLevelData>(mData,
				_id,
				1
				);;
		}

		/// <summary>
		/// GetAll runs first so the dictionary is loaded before the read.
		/// </summary>
		public static UnitSkillLevelData Get(UnitIDEnum _id,int _level)
		{
			GetAll();
			return UtilConfig.Read<UnitSkillLevelData>(mData,
				_id,
				_level
				);;
		}
	}
}
