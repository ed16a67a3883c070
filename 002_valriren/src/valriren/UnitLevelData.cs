/*
 * Holds a unit's per-level values, such as hit points, attack, costs, times, building requirements
 * and victory points. Config/UnitLevelConfig is cached in a static dictionary on first use, and
 * lookups go by unit ID and level.
 */
using System.Collections.Generic;
namespace valriren
{
	public class UnitLevelData
	{
		public UnitIDEnum ID;
		public int MaxLevel;
		public int Level;
		public int Hp;
		public float Atk;
		public float Atk2;
		public int[] Cost;
		public int[] UpCost;
		public int Time;
		public int UpTime;
		public UnitIDEnum LimitBuildingID;
		public int LimitBuildingLevel;
		public int Exp;
		public int UnitSkillLevel;
		public int VictoryPoints;
		static Dictionary<string, UnitLevelData> mData;

		#region 对象基础方法

		/// <summary>
		/// Formats as ID#Level; for example, a unit at Level 4 ends in "#4".
		/// </summary>
		public override string ToString()
		{
			return ID.ToString() + "#" + Level.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitLevelConfig";

		public static Dictionary<string, UnitLevelData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitLevelData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Returns the level 1 row.
		/// </summary>
		public static UnitLevelData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<UnitLevelData>(mData,
				_id,
				1
				);;
		}

		public static UnitLevelData Get(UnitIDEnum _id,int _level)
		{
			GetAll();
			return UtilConfig.Read<UnitLevelData>(mData,
				_id,
				_level
				);;
		}
	}
}
