/*
 * Holds one reward row with resources, commander exp, diamonds and cup changes. All rows of
 * Config/RewardsConfig are cached in a static dictionary loaded lazily, and Get looks them up by
 * RewardsID.
 */
using System.Collections.Generic;
namespace valriren
{
	public class RewardsData
	{
		public int RewardsID;
		public int[] Resources;
		public int CommanderExp;
		public int Diamond;
		public int CupUp;
		public int CupDown;
		static Dictionary<string, RewardsData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return RewardsID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/RewardsConfig";

		public static Dictionary<string, RewardsData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<RewardsData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Calls GetAll first so mData is loaded before the lookup.
		/// </summary>
		public static RewardsData Get(int _rewardsid)
		{
			GetAll();
			return UtilConfig.Read<RewardsData>(mData,
				_rewardsid
				);;
		}
	}
}
