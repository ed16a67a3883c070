/*
 * Holds one unit skill's cooldown, targeting, range, damage and buff settings. All rows of
 * Config/UnitSkillConfig are cached in a static dictionary that the first GetAll or Get loads.
 */
using System;
using System.Collections.Generic;
namespace valriren
{
	public class UnitSkillData
	{
		public UnitIDEnum ID;
		public int Type;
		public float CD;
		public float GuideTime;
		public int Target;
		public float Range;
		public float Scope;
		public int FriendFire;
		public int DamageType;
		public int EffectType;
		public float Damage;
		public UnitIDEnum BuffID;
		public int TargetType;
		static Dictionary<string, UnitSkillData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return ID.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/UnitSkillConfig";

		public static Dictionary<string, UnitSkillData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<UnitSkillData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// Calls GetAll so the cache exists, then reads the row for this unit ID.
		/// </summary>
		public static UnitSkillData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<UnitSkillData>(mData,
				_id
				);;
		}
	}
}
