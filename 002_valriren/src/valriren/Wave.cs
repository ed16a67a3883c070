/*
 * Serializable wave data: a Wave holds a wait time and WaveUnitInfo entries, and its totals sum
 * each entry's number, population and cost. Each WaveUnitInfo resolves its Unit prefab either from
 * PrefabsManager by unitid or from a custom serialized prefab, and multiplies that prefab's
 * population and gold cost by number.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	// 用于编辑器保存关卡配置
	// 类属性不要修改
	[Serializable]
	public class Wave
	{
		public float waveTime;
		public List<WaveUnitInfo> unitsList = new List<WaveUnitInfo>();

		/// <summary>
		/// Each read copies unitsList into a new array, so the totals below copy the list on every
		/// access to units.
		/// </summary>
		public WaveUnitInfo[] units
		{
			get
			{
				return unitsList.ToArray();
			}
		}

		public int waveTotalNumber
		{
			get
			{
				int number = 0;
				for (int i = 0; i < units.Length; ++i)
				{
					number += units[i].number;
				}
				return number;
			}
		}

		public int wavePopulation
		{
			get
			{
				int population = 0;
				for (int i = 0; i < units.Length; ++i)
				{
					population += units[i].population;
				}
				return population;
			}
		}

		public int waveCost
		{
			get
			{
				int cost = 0;
				for (int i = 0; i < units.Length; ++i)
				{
					cost += units[i].cost;
				}
				return cost;
			}
		}

		public string waveInfo
		{
			get
			{
				string strContent = string.Empty;
				for (int i = 0; i < units.Length; ++i)
				{
					// Each entry adds one "unitid=number" line; for example, waveTime 3 with one
					// entry of number 5 starts with "Wait=3 , Total=5".
					strContent += string.Format("{0}={1}\n", units[i].unitid, units[i].number);
				}
				return string.Format("Wait={0} , Total={1}\n{2}", waveTime, waveTotalNumber, strContent);
			}
		}
	}

	// 用于编辑器保存关卡配置
	// 类属性不要修改
	[Serializable]
	public class WaveUnitInfo
	{
		[SerializeField]
		protected Unit m_customUnitPrefab;
		public UnitIDEnum unitid;
		public int number = 1;

		public bool presetLevel = true;				//是否指定怪物等级
		public int presetLevelValue = 1;			//指定怪物等级参数:1~10

		public bool useStandardPrefabByID = true;	//自定义　or 标准预制

		public Unit unitPrefab
		{
			get
			{
				// When useStandardPrefabByID is true, the custom prefab is ignored even if one is
				// set.
				if (useStandardPrefabByID)
				{
						return PrefabsManager.GetPrefab(unitid) as Unit;
				}
				else
				{
					return m_customUnitPrefab;
				}
			}
			set
			{
				m_customUnitPrefab = value;

				if (m_customUnitPrefab != null)
				{
					// Enum.Parse throws if the prefab's id is not a UnitIDEnum member name; a null
					// value leaves unitid unchanged.
					unitid = (UnitIDEnum)Enum.Parse(typeof(UnitIDEnum), m_customUnitPrefab.id);
				}
			}
		}

		public int population
		{
			get
			{
				// For example, a prefab population of 2 with number 5 gives 10; a missing prefab
				// counts as 0.
				return (unitPrefab != null) ? unitPrefab.population * number : 0;
			}
		}

		public int cost
		{
			get
			{
				return (unitPrefab != null) ? unitPrefab.goldCost * number : 0;
			}
		}
	}
}
