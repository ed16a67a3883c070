/*
 * Holds one level of a resource building's per-level stats, including production, storage and
 * upgrade cost. The rows are cached from Config/BuildingResLevelConfig on the first GetAll or Get.
 * Get reads a row by id and level, and the one-argument form reads level 1.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BuildingResLevelData {

		private static readonly string _CONFIG_PATH = "Config/BuildingResLevelConfig";
		
		//ID
		public UnitIDEnum ID;
		//等级
		public int Level;
		//等级上限
		public int MaxLevel;
		//血量
		public float Hp;
		//生产
		public int Production;
		//容量
		public int Storage;
		//自动购买额度
		public int ProtectedAmount;
		//等级容量
		public int[] Storages;
		//等级自动购买额度
		public int[] ProtectedAmounts;
		//升级花费:金,石油,铁,体力
		public int[] Cost;
		//升级时间
		public int Time;
		//升级需要的指挥中心等级
		public int BBLevel;
		//升级获得经验
		public int Exp;
		//解锁指挥官数量
		public int UnlockTeamLeaderCount;
		//解锁技能数量
		public int UnlockSkillCount;
		//战功
		public int VictoryPoints;
		
		public override string ToString()
		{
			// The string is the id name, a "#", then the level number.
			return ID.ToString() + "#" + Level.ToString();
		}
		
		private static Dictionary<string,BuildingResLevelData> mData;
		
		public static System.Collections.Generic.Dictionary<string,BuildingResLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BuildingResLevelData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BuildingResLevelData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<BuildingResLevelData>(mData,_id, 1);
		}
		
		public static BuildingResLevelData Get(UnitIDEnum _id, int _level)
		{
			GetAll();
			return UtilConfig.Read<BuildingResLevelData>(mData,_id, _level);
		}
		
	}
}
