/*
 * Holds one buff row, keyed by a UnitIDEnum. The rows come from Config/BuffConfig and are loaded
 * once into a shared static cache. Get loads the table if needed and then reads the entry for the
 * id through UtilConfig.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class BuffData {

		private static readonly string _CONFIG_PATH = "Config/BuffConfig";
		
		//ID
		public UnitIDEnum ID;
		//是否需要限制移动
		public int IsMove;
		//是否需要限制技能
		public int IsSkill;
		//是否需要限制攻击
		public int IsAtk;
		//是否更换攻击对象
		public int IsChangeTarget;
		//改变护甲
		public float Armor;
		//改变攻击力
		public float Atk;
		//乘除类型
		public float Type;
		//减益的情况
		public int BuffType;
		//Buff释放目标类型
		public int TargetType;
		//Buff改变属性的间隔时间
		public float Interval;
		//Buff改变的值
		public float Value;
		//改变的百分比
		public float Percent;
		//召唤的ID
		public UnitIDEnum CallId;
		//召唤的数量
		public int CallNumber;
		//召唤持续的时长
		public float CallDuration;
		
		public override string ToString()
		{
			return ID.ToString();
		}
		
		private static Dictionary<string,BuffData> mData;
		
		/// <summary>
		/// The first call, or a call with bReload true, reads the file. Every later call returns
		/// the same dictionary object, so a change made to an entry is seen by every caller.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string,BuffData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload == true)
			{
				mData = UtilConfig.ReadAll<BuffData>(_CONFIG_PATH);
			}
			
			return mData;
		}
		
		//================================================
		public static BuffData Get(UnitIDEnum _id)
		{
			GetAll();
			return UtilConfig.Read<BuffData>(mData,_id);
		}
		
	}
}
