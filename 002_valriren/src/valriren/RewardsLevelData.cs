/*
 * Holds the rewards for one PVE level and caches every row of Config/RewardsLevelConfig in a
 * static dictionary, read on the first GetAll or Get call.
 */
using System.Collections.Generic;
namespace valriren
{
	public class RewardsLevelData
	{
		public int PVELevel;
		public int[] Resources;
		public int CommanderExp;
		public int Diamond;
		public int Cup;
		public int CupRandom;
		public int CupRandomProbability;
		static Dictionary<string, RewardsLevelData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return PVELevel.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/RewardsLevelConfig";

		/// <summary>
		/// Passing bReload as true rereads the config and replaces the cache; otherwise the loaded
		/// dictionary is returned as it is.
		/// </summary>
		public static Dictionary<string, RewardsLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<RewardsLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		public static RewardsLevelData Get(int _pvelevel)
		{
			GetAll();
			return UtilConfig.Read<RewardsLevelData>(mData,
				_pvelevel
				);;
		}
	}
}
