/*
 * A loot table that resolves itself on Start. RandomLoot rolls r with PseudoRandom.Range(0, 100)
 * and walks m_Items, adding up percents until r fits. It instantiates that item's BaseLoot with
 * the item's Value, drop point and range, and the table then destroys its own GameObject.
 */
using System;
using UnityEngine;

namespace valriren
{
	public class LootConfig : MonoBehaviour
	{
		public Vector3 LootPoint { get; set; }

		public float LootRange { get; set; }
		
		public string m_name;

		public LootItem[] m_Items;
		
		// Use this for initialization
		void Start()
		{
			RandomLoot();
			GameObject.Destroy(this.gameObject);
		}

		void RandomLoot()
		{
			// An empty table rolls nothing and logs nothing, but Start still destroys the object.
			if (m_Items.Length < 1)
			{
				return;
			}
			
			int r = PseudoRandom.Range(0, 100);

			int i = 0;
			int total = 0;
			// Example: percents 30, 50 with r = 45. The first test fails since 45 > 30, so total
			// becomes 30; then 45 <= 80 picks item 1. The test is inclusive, so r = 30 picks item
			// 0. An r above the sum leaves i at Length and spawns nothing.
			for (; i < m_Items.Length; i++)
			{
				if (r <= m_Items[i].percent + total)
				{
					break;
				}

				total += m_Items[i].percent;
			}
			
			if(i < m_Items.Length)
			{
				var loot = Instantiate(m_Items[i].lootPrefab, transform.position, m_Items[i].lootPrefab.transform.rotation) as BaseLoot;
				loot.GetValue(ref m_Items[i].Value);
				loot.InitPosition(LootPoint, LootRange);
				loot.gameObject.SetActive(true);
			}
			
			UniLog.Log("random loot : " + r);
		}
	}
	
	[Serializable]
	public class LootItem : IComparable
	{
		public BaseLoot lootPrefab;

		[Range(0, 100)]
		public int percent;

		public string Value = string.Empty;

		/// <summary>
		/// Orders items by percent, ascending. Any argument that is not a LootItem throws
		/// NotImplementedException.
		/// </summary>
		public int CompareTo(object obj)
		{
			LootItem li = obj as LootItem;
			if (li == null)
			{
				throw new NotImplementedException();
			}

			return this.percent.CompareTo(li.percent);
		}
	}
}
