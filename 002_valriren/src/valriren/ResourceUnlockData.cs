/*
 * Holds one row of the resource unlock config, looked up by ResourceType. All rows of
 * Config/ResourceUnlockConfig are cached in a static dictionary that Get fills on first use.
 */
using System.Collections.Generic;
namespace valriren
{
	public class ResourceUnlockData
	{
		public ResourceType ID;
		public int Level;
		static Dictionary<string, ResourceUnlockData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/ResourceUnlockConfig";

		/// <summary>
		/// Reloads only when the cache is empty or bReload is set.
		/// </summary>
		public static Dictionary<string, ResourceUnlockData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<ResourceUnlockData>(_CONFIG_PATH);			}
			return mData;
		}

		public static ResourceUnlockData Get(ResourceType _id)
		{
			GetAll();
			return UtilConfig.Read<ResourceUnlockData>(mData,
				_id
				);;
		}
	}
}
