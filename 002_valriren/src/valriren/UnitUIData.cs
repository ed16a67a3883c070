/*
 * Holds the numbers a UI panel shows for a unit under one UIInfoType, covering combat, troop,
 * storage and production values. All rows of Config/UnitUIConfig are cached in a static dictionary
 * loaded on first use.
 */
using System;
using System.Collections.Generic;
namespace valriren
{
	public class UnitUIData
	{
		public UnitIDEnum id;
		public UIInfoType type;
		public int Hp;
		public int Atk;
		public int AtkGround;
		public int Atk_Sky;
		public int Range;
		public int RangeGround;
		public int RangeSky;
		public int AtkSpeed;
		public int AtkSpeedGround;
		public int AtkSpeedSky;
		public int Damage;
		public int InnerDamage;
		public int OuterDamage;
		public int Vertigotime;
		public int EffectRange;
		public int MoveSpeed;
		public int Population;
		public int Time;
		public int Cost;
		public int Exp;
		public int UnitSkillLevel;
		public int SendTroopTimes;
		public int Strength;
		public int SoldierTotal;
		public int SendTroopInterval;
		public int TroopHealth;
		public int MakingTeamCount;
		public int StorageSize;
		public int CapacityCrystal;
		public int CapacityTi;
		public int ProductionRateCrystal;
		public int ProductionRateTi;
		public int Protection;
		static Dictionary<string, UnitUIData> mData;

		#region 对象基础方法

		/// <summary>
		/// Formats as id#type, the same pair that Get takes to pick a row.
		/// </summary>
		public override string ToString()
		{
			return id.ToString()+ "#" + type.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitUIConfig";

		/// <summary>
		/// Rereads the config only when nothing is cached or bReload is true.
		/// </summary>
		public static Dictionary<string, UnitUIData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitUIData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Both the unit ID and the info type are needed to find a row.
		/// </summary>
		public static UnitUIData Get(UnitIDEnum _id,UIInfoType _type)
		{
			GetAll();
			return UtilConfig.Read<UnitUIData>(mData,
				_id,
				_type
				);;
		}
	}
}
