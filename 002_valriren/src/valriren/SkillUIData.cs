/*
 * Holds the UI numbers shown for a skill under one UIInfoType. All rows of Config/SkillUIConfig
 * are cached in a static dictionary loaded on first access.
 */
using System.Collections.Generic;
namespace valriren
{
	public class SkillUIData
	{
		public SkillIDEnum id;
		public UIInfoType type;
		public int Hp;
		public int Atk;
		public int Damage;
		public int Treatment;
		public int EffectRange;
		public int InitialValue;
		public int Time;
		public int Exp;
		static Dictionary<string, SkillUIData> mData;

		#region 对象基础方法

		public override string ToString()
		{
			return id.ToString()+ "#" + type.ToString();
		}

		#endregion

		static readonly string _CONFIG_PATH = "Config/SkillUIConfig";

		public static Dictionary<string, SkillUIData> GetAll(bool bReload = false)
		{
			if(mData == null || bReload){			
				mData = UtilConfig.ReadAll<SkillUIData>(_CONFIG_PATH);			}
			return mData;
		}

		/// <summary>
		/// A lookup needs both the skill ID and the info type, and GetAll runs first to fill the
		/// cache.
		/// </summary>
		public static SkillUIData Get(SkillIDEnum _id,UIInfoType _type)
		{
			GetAll();
			return UtilConfig.Read<SkillUIData>(mData,
				_id,
				_type
				);;
		}
	}
}
