/*
 * Drops loot from several independent tables when a subclass calls CreateLoot with its unit. Each
 * LootCfgItem rolls its own number and picks at most one LootItem by cumulative percent. The
 * pooled BaseLoot gets the item's Value, the host unit and the drop point and range. The component
 * then removes itself.
 */
using System;
using UnityEngine;

namespace valriren
{
	public class LootFlexibleComponent : MonoBehaviour
	{
		public Vector3 m_lootPoint;
		
		public float m_range;

		public string m_name;

		public LootCfgItem[] m_LootCfgPrefabs;

		Color m_color = new Color(1f, 1f, 0.6f, 1f);

		protected void CreateLoot(BaseUnit unit)
		{
			if ( m_LootCfgPrefabs != null )
			{
				foreach ( LootCfgItem items in m_LootCfgPrefabs )
				{
					// The roll comes before the null check, so a null table still uses up one
					// PseudoRandom draw.
					int r = PseudoRandom.Range(0, 100);
					int total = 0;

					if ( items == null )
					{
						continue;
					}

					var LootItems = items.m_LootCfg;
					int i = 0;
					// Same inclusive cumulative walk as LootConfig. With percents 20, 20 and r =
					// 50, both tests fail and this table drops nothing.
					for (; i < LootItems.Length; i++)
					{
						if (r <= LootItems[i].percent + total)
						{
							break;
						}

						total += LootItems[i].percent;
					}
					
					if(i < LootItems.Length)
					{
						var loot = PoolUtil.InstantiateWithPool(LootItems[i].lootPrefab.gameObject).GetComponent<BaseLoot>();
						loot.GetValue(ref LootItems[i].Value);
						loot.GetHost(unit);
						loot.InitPosition(m_lootPoint, m_range);
						loot.gameObject.SetActive(true);
					}
				}
			}
			
			GameObject.Destroy(this);
		}

        private void OnDrawGizmosSelected()
        {
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = m_color;

			Gizmos.DrawSphere(this.m_lootPoint, 10f);

			if (this.m_range > 0.0f)
			{
				Gizmos.DrawWireSphere(this.m_lootPoint, this.m_range);
			}
        }
    }

	[Serializable]
	public class LootCfgItem
	{
		public LootItem[] m_LootCfg;
	}	
}
