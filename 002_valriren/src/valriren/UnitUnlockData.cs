/*
 * Gives the main level at which each unit type unlocks, caching Config/UnitUnlockConfig in a
 * static dictionary loaded on the first GetAll or Get.
 */
using System.Collections.Generic;
namespace valriren
{
	public class UnitUnlockData
	{
		public UnitIDEnum ID;
		public int UnlockMainLv;
		static Dictionary<string, UnitUnlockData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitUnlockConfig";

		public static Dictionary<string, UnitUnlockData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitUnlockData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Loads the cache if needed, then reads this unit's row.
		/// </summary>
		public static UnitUnlockData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<UnitUnlockData>(mData,
				_id
				);;
		}
	}
}
