/*
 * Holds one level of a defensive building's per-level stats, so a single id has several rows. The
 * rows are cached from Config/BuildingDefLevelConfig on first use. Get reads a row by id and level
 * through UtilConfig.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BuildingDefLevelData {

		private static readonly string _CONFIG_PATH = "Config/BuildingDefLevelConfig";
		
		//ID
		public UnitIDEnum ID;
		//等级
		public int Level;
		//等级上限
		public int MaxLevel;
		//血量
		public float Hp;
		//攻击力
		public float Atk;
		//升级花费:金,石油,铁,体力
		public int[] Cost;
		//升级时间
		public int Time;
		//升级需要的指挥中心等级
		public int BBLevel;
		//升级获得经验
		public int Exp;
		//战功
		public int VictoryPoints;
		
		public override string ToString()
		{
			// Joins id and level, so level 3 of a building gives its id name followed by "#3".
			return ID.ToString() + "#" + Level.ToString();
		}
		
		private static Dictionary<string,BuildingDefLevelData> mData;
		
		public static System.Collections.Generic.Dictionary<string,BuildingDefLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BuildingDefLevelData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BuildingDefLevelData Get(UnitIDEnum _id)
		{
			GetAll();
			// With no level given, the level 1 row is read.
			return UtilConfig.Read<BuildingDefLevelData>(mData,_id, 1);
		}
		
		public static BuildingDefLevelData Get(UnitIDEnum _id, int _level)
		{
			GetAll();
			return UtilConfig.Read<BuildingDefLevelData>(mData,_id, _level);
		}
		
	}
}
