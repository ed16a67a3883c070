/*
 * Holds the allowed build counts for one building id. The rows are loaded once from
 * Config/BuildingQuantityLimitConfig into a static cache that GetAll returns and Get reads by id.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BuildingQuantityLimitData {

		private static readonly string _CONFIG_PATH = "Config/BuildingQuantityLimitConfig";
		
		//建筑物ID
		public UnitIDEnum ID;
		//可建造数量：230级以下最大值取第一个数值（没有230级以下的数值则最大值为0），230级及以上最大值取第二个数值。（没有230级及以上的数值则最大值为0）
		public int[] Values;
		
		public override string ToString()
		{
			return ID.ToString();
		}
		
		private static Dictionary<string,BuildingQuantityLimitData> mData;
		
		public static System.Collections.Generic.Dictionary<string,BuildingQuantityLimitData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BuildingQuantityLimitData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BuildingQuantityLimitData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<BuildingQuantityLimitData>(mData,_id);
		}
		
	}
}
