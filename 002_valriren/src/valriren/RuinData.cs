/*
 * Holds one ruin's radius, cost, BBLevel and sprite name. All rows of Config/RuinConfig are cached
 * in a static dictionary that loads on first access and is searched by RuinIDEnum.
 */
using System.Collections.Generic;
namespace valriren
{
	public class RuinData
	{
		public RuinIDEnum ID;
		public int Radius;
		public int[] Cost;
		public int BBLevel;
		public string SpriteName;
		static Dictionary<string, RuinData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/RuinConfig";

		public static Dictionary<string, RuinData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<RuinData>(_CONFIG_PATH);			}
			return mData;
		}

		public static RuinData Get(RuinIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<RuinData>(mData,
				_id
				);;
		}
	}
}
