/*
 * Gives the main level at which each team leader unlocks, caching Config/TeamLeaderUnlockConfig in
 * a static dictionary loaded by the first GetAll or Get.
 */
using System.Collections.Generic;
namespace valriren
{
	public class TeamLeaderUnlockData
	{
		public TeamLeaderID ID;
		public int UnlockMainLv;
		static Dictionary<string, TeamLeaderUnlockData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/TeamLeaderUnlockConfig";

		/// <summary>
		/// Passing bReload as true forces a fresh read that replaces the cache.
		/// </summary>
		public static Dictionary<string, TeamLeaderUnlockData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<TeamLeaderUnlockData>(_CONFIG_PATH);			}
			return mData;
		}

		public static TeamLeaderUnlockData Get(TeamLeaderID _id)
		{
			GetAll();
			return UtilConfig.Read<TeamLeaderUnlockData>(mData,
				_id
				);;
		}
	}
}
