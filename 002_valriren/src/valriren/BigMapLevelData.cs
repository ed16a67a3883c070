/*
 * Holds one row of the big-map level config. All rows are cached in a static dictionary that
 * UtilConfig.ReadAll fills from Config/BigMapLevelConfig on first use. Get fills that cache and
 * then looks the id up in it, and GetAll(true) rereads the file.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BigMapLevelData {

		private static readonly string _CONFIG_PATH = "Config/BigMapLevelConfig";
		
		//Level
		public int ID;
		//上一个区域
		public int PreviousArea;
		//显示奖励
		public int[] ShowReward;
		
		public override string ToString()
		{
			return ID.ToString();
		}
		
		private static Dictionary<string,BigMapLevelData> mData;
		
		public static System.Collections.Generic.Dictionary<string,BigMapLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BigMapLevelData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BigMapLevelData Get(int _id)
		{
			GetAll();
			return UtilConfig.Read<BigMapLevelData>(mData,_id);
		}
		
	}
}
