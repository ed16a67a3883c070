/*
 * Holds per-level skill stats and caches Config/SkillLevelConfig in a static dictionary loaded on
 * first use. Rows are looked up by skill ID and level.
 */
using System.Collections.Generic;
namespace valriren
{
	public class SkillLevelData
	{
		public SkillIDEnum ID;
		public int MaxLevel;
		public int Level;
		public int[] Cost;
		public int TLeaderLevel;
		public int Duration;
		public int Damage;
		public float Percent1;
		public float Percent2;
		static Dictionary<string, SkillLevelData> mData;

		#region 对象基础方法

		/// <summary>
		/// Gives ID#Level, so the level 3 row of a skill ends in "#3".
		/// </summary>
		public override string ToString()
		{
			return ID.ToString() + "#" + Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/SkillLevelConfig";

		public static Dictionary<string, SkillLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<SkillLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Without a level, this returns the level 1 row.
		/// </summary>
		public static SkillLevelData Get(SkillIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<SkillLevelData>(mData,
				_id,
				1
				);;
		}

		public static SkillLevelData Get(SkillIDEnum _id,int _level)
		{
			GetAll();
			return UtilConfig.Read<SkillLevelData>(mData,
				_id,
				_level
				);;
		}
	}
}
