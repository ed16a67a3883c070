/*
 * Keeps a static table of damage factors per unit, indexed by weapon and armor category. The table
 * is loaded lazily from a JSON resource and rebuilt with default values when the read yields
 * nothing. A lookup either reads one cell or adds up the cells for every armor category of a
 * target unit. Those categories are derived from the target's unit data: air, building, size and
 * defence type. Both caches start null: GetFactor and SetFactor load on first use, CleanUp drops
 * both so the next call reloads them, and Save writes the table back to the same resource path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using valriren;
using ZenneRex.EasyJson;
using ZenneRex.DataManager;

namespace valriren
{
	/// <summary>
	/// 伤害系数，每个武器相对于每种装甲的伤害系数
	/// </summary>
	public class DamageFactor : MonoBehaviour
	{
		/// <summary>
		/// Resource path without an extension; Save appends ".json" when writing.
		/// </summary>
		protected static readonly string configFile = "Config/DamageFactorConfig";
		/// <summary>
		/// Keyed by the int value of a UnitIDEnum; each array is indexed [weapon, armor].
		/// </summary>
		protected static Dictionary<int, DamageFactorValue[,]> damageFactorDic = null;
		protected static Dictionary<UnitIDEnum, List<DamageFactorArmor>> unitArmorsDic = null;

		/// <summary>
		/// These are the only units that receive a grid in Reset and an armor list in
		/// InitUnitArmorFactors.
		/// </summary>
		public static readonly UnitIDEnum[] factorUnits = new UnitIDEnum[]
		{
			UnitIDEnum.UU_Crab,
			UnitIDEnum.UU_Destroyer,
			UnitIDEnum.UU_Dissimilar,
			UnitIDEnum.UU_Fighter,
			UnitIDEnum.UU_Mitrailleur,
			UnitIDEnum.UU_Repair,
			UnitIDEnum.UU_TrialXmen,
			UnitIDEnum.UU_Chief,
			UnitIDEnum.UU_WallE,
			UnitIDEnum.UU_Independence,
			UnitIDEnum.NU_Divergent,
			UnitIDEnum.NU_Normandy,
			UnitIDEnum.NU_Juggernaut,
			UnitIDEnum.US_GatlingTower,
			UnitIDEnum.US_LightningTower,
			UnitIDEnum.US_MortarTower,
			UnitIDEnum.US_AntiAirTower,
			UnitIDEnum.US_LaserTower
		};

		protected static int unitFactorCount { get { return DamageFactor.factorUnits.Length; } }
		/// <summary>
		/// Grid sizes follow the enum member counts, while lookups index by the enums' int values.
		/// A cell is reachable only if those values lie between 0 and count minus 1.
		/// </summary>
		protected static int armorFactorCount { get { return Enum.GetValues(typeof(DamageFactorArmor)).Length; } }
		protected static int weaponFactorCount { get { return Enum.GetValues(typeof(DamageFactorWeapon)).Length; } }

		public static void CleanUp()
		{
			damageFactorDic = null;
			unitArmorsDic = null;
		}

		/// <summary>
		/// 获得指定武器对指定装甲的伤害系数
		/// </summary>
		public static DamageFactorValue GetFactor(UnitIDEnum unit, DamageFactorWeapon weapon, DamageFactorArmor armor)
		{
			if (damageFactorDic == null)
			{
				Load();
			}

			DamageFactorValue factor = null;
			// A unit without a table, such as one outside factorUnits after a Reset, gets the
			// default factor rather than an exception.
			if (damageFactorDic.ContainsKey((int)unit))
			{
				factor = damageFactorDic[(int)unit][(int)weapon, (int)armor];
			}
			else
			{
				factor = DamageFactorValue.defaultFactor;
			}

			return factor;
		}

		/// <summary>
		/// 获得指定单位对目标单位的伤害系数(此单位对目标单位每个装甲系数相加)
		/// </summary>
		public static DamageFactorValue GetFactor(UnitIDEnum unit, UnitIDEnum targetUnit, DamageFactorWeapon weapon)
		{
			// The two caches are filled independently, so a CleanUp forces both the JSON read and
			// the armor lists to be rebuilt.
			if (damageFactorDic == null) { Load(); }
		    if (unitArmorsDic == null) { InitUnitArmorFactors(); }

			DamageFactorValue factor = null;
			// A target outside factorUnits has no armor list and gets only the default factor.
			if (unitArmorsDic.ContainsKey(targetUnit))
			{
                List<DamageFactorArmor> factorArmors = unitArmorsDic[targetUnit];
                // The sum starts from the default factor. For example, a target with armors Air
                // and Small yields default + f(Air) + f(Small), combined by DamageFactorValue's +
                // operator.
                factor = DamageFactorValue.defaultFactor;
                for (int i = 0; i < factorArmors.Count; ++i)
                {
					DamageFactorArmor armor = factorArmors[i];
                    factor += GetFactor(unit, weapon, armor);
				}
			}
			else
			{
				factor = DamageFactorValue.defaultFactor;
			}

			return factor;
		}

		/// <summary>
		/// 设置指定武器对指定甲级的伤害系数
		/// </summary>
		public static void SetFactor(UnitIDEnum unit, DamageFactorWeapon weapon, DamageFactorArmor armor, DamageFactorValue value)
		{
			if (damageFactorDic == null)
			{
				Load();
			}

			// Unlike GetFactor there is no fallback here. A unit missing from the table makes the
			// dictionary indexer throw KeyNotFoundException.
			damageFactorDic[(int)unit][(int)weapon, (int)armor] = value;
		}

		/// <summary>
		/// 加载系数数据
		/// </summary>
		public static void Load()
        {
			try
			{
				// If the read returns null, Reset below builds defaults. If it throws,
				// damageFactorDic keeps its previous value and Reset runs only if that value was
				// null.
				damageFactorDic = ResourceDataReader.ReadJson<Dictionary<int, DamageFactorValue[,]>>(configFile, Encoding.UTF8);
				if(damageFactorDic != null)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				// Only ZenneRexDataException is logged; other exceptions are swallowed, and the
				// code still falls through to Reset.
				if(ex is ZenneRexDataException)
				{
					UniLog.Log(ex.ToString());
				}
			}
			if (damageFactorDic == null)
			{
				Reset();
			}
		}

		/// <summary>
		/// 保存伤害系数
		/// </summary>
		public static void Save()
		{
			// Nothing is written until a table has been loaded or reset.
			if (damageFactorDic == null) { return; }
			using (DataWriter stream = new ResourceDataWriter())
			{
				stream.OpenStream(configFile + ".json", true);
				string damageFactorJson = EasyJson.ToJson(damageFactorDic);
				stream.WriteText(damageFactorJson, Encoding.UTF8);
				UniLog.Log("Save DamageFactor Ok , Json = " + damageFactorJson);
			}
		}

		/// <summary>
		/// 初始化各种单位装甲表
		/// </summary>
		protected static void InitUnitArmorFactors()
		{
			// The existing dictionary is reused and emptied, so repeated calls don't allocate a
			// new one.
			if (unitArmorsDic == null)
			{
				unitArmorsDic = new Dictionary<UnitIDEnum, List<DamageFactorArmor>>();
			}
			else
			{
				unitArmorsDic.Clear();
			}

			foreach (UnitIDEnum unit in factorUnits)
			{
				unitArmorsDic.Add(unit, GetUnitArmorFactors(unit));
            }
		}

		/// <summary>
		/// Builds one unit's armor categories in this order: Air if its Sky flag equals
		/// SiegeConfig.TRUE, Building if UnitManager reports a building ID, then at most one size
		/// category and at most one defence category. For example, a large flying machine yields
		/// Air, Large, Machine. Missing unit data yields an empty list, so GetFactor returns only
		/// the default factor for it.
		/// </summary>
		protected static List<DamageFactorArmor> GetUnitArmorFactors(UnitIDEnum unitID)
		{
			List<DamageFactorArmor> armors = new List<DamageFactorArmor>();

            UnitData unitData = UnitData.Get(unitID);
            if (unitData == null) { return armors; }

            if(unitData.Sky == SiegeConfig.TRUE)
            {
                armors.Add(DamageFactorArmor.Air);
            }
            if(UnitManager.IsBuildingID(unitID))
            {
				armors.Add(DamageFactorArmor.Building);
			}
            // Sizes other than these three add no category; the same holds for defence types in
            // the next switch.
            switch(unitData.Size)
            {
                case UnitSize.Large:
                    armors.Add(DamageFactorArmor.Large);
                    break;
                case UnitSize.Medium:
                    armors.Add(DamageFactorArmor.Medium);
                    break;
                case UnitSize.Small:
                    armors.Add(DamageFactorArmor.Small);
                    break;
			}
            switch(unitData.DefType)
            {
                case ArmorType.Light_Body:
                    armors.Add(DamageFactorArmor.L_Body);
                    break;
                case ArmorType.Body:
                    armors.Add(DamageFactorArmor.Body);
                    break;
                case ArmorType.Light_Machine:
                    armors.Add(DamageFactorArmor.L_Machine);
                    break;
                case ArmorType.Machine:
                    armors.Add(DamageFactorArmor.Machine);
                    break;
			}

			return armors;
		}

		/// <summary>
		/// 重置所有系数数据
		/// </summary>
		public static void Reset()
		{
			if (damageFactorDic != null)
			{
				damageFactorDic.Clear();
			}
			damageFactorDic = new Dictionary<int, DamageFactorValue[,]>();

			foreach (UnitIDEnum hero in factorUnits)
			{
				// Each unit gets its own weaponFactorCount by armorFactorCount grid of freshly
				// constructed values. No cell is null and no two cells share an instance, so
				// SetFactor on one cell affects no other.
				DamageFactorValue[,] factor = new DamageFactorValue[DamageFactor.weaponFactorCount, DamageFactor.armorFactorCount];
				for (int i = 0; i < DamageFactor.weaponFactorCount; ++i)
				{
					for (int j = 0; j < DamageFactor.armorFactorCount; ++j)
					{
						factor[i, j] = new DamageFactorValue();
					}
				}
				damageFactorDic.Add((int)hero, factor);
			}

            UniLog.Log("Reset DamageFactor Config");
		}
	}
}
