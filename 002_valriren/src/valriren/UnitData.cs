/*
 * Holds the stats of one unit type, such as race, ranges, speeds, size, and damage and armor
 * types. All rows of Config/UnitConfig are cached in a static dictionary loaded lazily, and Get
 * looks a unit up by UnitIDEnum.
 */
using System;
using System.Collections.Generic;
namespace valriren
{
	public class UnitData
	{
		public UnitIDEnum ID;
		public Race Race;
		public int IsTrain;
		public int Trap;
		public int Sky;
		public float AtkSpeed;
		public float AtkSpeed2;
		public float Range;
		public float Range2;
		public float View;
		public float MoveSpeed;
		public float FogRangeX;
		public float FogRangeY;
		public int Population;
		public UnitIDEnum Skill;
		public float Scale;
		public UnitSize Size;
		public int Debris;
		public int InitialValue;
		public float Increment;
		public float InnerRange;
		public float OuterRange;
		public float CD;
		public DamageType AtkType;
		public ArmorType DefType;
		public int IsOpen;
		static Dictionary<string, UnitData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitConfig";

		/// <summary>
		/// The config is read once and reused until a call passes bReload as true.
		/// </summary>
		public static Dictionary<string, UnitData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitData>(_CONFIG_PATH);			}
			return mData;
		}

		public static UnitData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<UnitData>(mData,
				_id
				);;
		}
	}
}
