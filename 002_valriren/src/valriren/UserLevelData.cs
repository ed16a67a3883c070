/*
 * Holds per-level user values such as required exp, attack cost, base cup and strength factor.
 * Config/UserLevelConfig is cached in a static dictionary loaded on first use.
 */
using System.Collections.Generic;
namespace valriren
{
	public class UserLevelData
	{
		public int Level;
		public int MaxLevel;
		public int Exp;
		public int AtkCost;
		public int BaseCup;
		public int StrengthFactor;
		static Dictionary<string, UserLevelData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UserLevelConfig";

		public static Dictionary<string, UserLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UserLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Looks up a row by level after GetAll fills the cache.
		/// </summary>
		public static UserLevelData Get(int _level)
		{
			GetAll();
			return UtilConfig.Read<UserLevelData>(mData,
				_level
				);;
		}
	}
}
