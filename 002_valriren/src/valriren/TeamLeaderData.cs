/*
 * Maps each team leader to its skill and open flag, caching Config/TeamLeaderConfig in a static
 * dictionary that the first GetAll or Get fills.
 */
using System.Collections.Generic;
namespace valriren
{
	public class TeamLeaderData
	{
		public TeamLeaderID ID;
		public SkillIDEnum SkillID;
		public int IsOpen;
		static Dictionary<string, TeamLeaderData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/TeamLeaderConfig";

		public static Dictionary<string, TeamLeaderData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<TeamLeaderData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Makes sure the cache is loaded, then reads the row for this leader ID.
		/// </summary>
		public static TeamLeaderData Get(TeamLeaderID _id)
		{
			GetAll();
			return UtilConfig.Read<TeamLeaderData>(mData,
				_id
				);;
		}
	}
}
