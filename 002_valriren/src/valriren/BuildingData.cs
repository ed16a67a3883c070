/*
 * Holds one building definition row, keyed by a UnitIDEnum. The rows are read from
 * Config/BuildingConfig into a static cache the first time GetAll or Get runs, and then looked up
 * by id through UtilConfig.Read.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BuildingData {

		private static readonly string _CONFIG_PATH = "Config/BuildingConfig";
		
		//ID
		public UnitIDEnum ID;
		//是否产建
		public int IsBuild;
		//大类型
		public int Type;
		//是否功能
		public int IsFunc;
		//占用
		public int Reserve;
		public ResourceType ResType;
		//正邪
		public Race Race;
		//溅射层级
		public int Ecolayers;
		//开火间隔
		public float AtkSpeed;
		//攻击距离
		public float Range;
		//视距
		public float View;
		//每次攻击敌人个数
		public int Target;
		//目标类型
		public int TargetType;
		//战争迷雾
		public float FogRangeX;
		public float FogRangeY;
		//受伤等级缩放
		public float Scaling;
		//屏障
		public int Barrier;
		public int LootType;
		public int LootNumber;
		//碎片数量
		public int Debris;
		public int Radius;
		
		public override string ToString()
		{
			return ID.ToString();
		}
		
		private static Dictionary<string,BuildingData> mData;
		
		/// <summary>
		/// Passing bReload true replaces the cached dictionary with a fresh read. Callers that
		/// still hold the old dictionary keep the old rows.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string,BuildingData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BuildingData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BuildingData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<BuildingData>(mData,_id);
		}
		
	}
}
