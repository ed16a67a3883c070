/*
 * Holds a team leader's stats and upgrade requirements for one level, caching every row of
 * Config/TeamLeaderLevelConfig in a static dictionary on first use. Rows are found by leader ID
 * and level.
 */
using System.Collections.Generic;
namespace valriren
{
	public class TeamLeaderLevelData
	{
		public TeamLeaderID ID;
		public int MaxLevel;
		public int Level;
		public int Value;
		public int Population;
		public int[] Cost;
		public UnitIDEnum upgrade_limited_by_building_id;
		public int MiliAcademyLevel;
		public SkillIDEnum SkillID;
		static Dictionary<string, TeamLeaderLevelData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString() + "#" + Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/TeamLeaderLevelConfig";

		public static Dictionary<string, TeamLeaderLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<TeamLeaderLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Shorthand for this leader's level 1 row.
		/// </summary>
		public static TeamLeaderLevelData Get(TeamLeaderID _id)
		{
			GetAll();
			return UtilConfig.Read<TeamLeaderLevelData>(mData,
				_id,
				1
				);;
		}

		/// <summary>
		/// GetAll runs first so mData is filled before the read.
		/// </summary>
		public static TeamLeaderLevelData Get(TeamLeaderID _id,int _level)
		{
			GetAll();
			return UtilConfig.Read<TeamLeaderLevelData>(mData,
				_id,
				_level
				);;
		}
	}
}
