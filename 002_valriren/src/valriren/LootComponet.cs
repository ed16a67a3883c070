/*
 * Base for loot droppers on a PvpBehaviour. CreateLoot takes a pooled copy of each configured
 * LootConfig prefab and gives it the drop point and range. It then removes this component so the
 * drop happens once. Subclasses decide when to call it.
 */
using UnityEngine;

namespace valriren
{
	public class LootComponet : PvpBehaviour
	{
		public Vector3 m_lootPoint;
		
		public float m_range;

		public string m_name;

		public LootConfig[] m_LootPrefabs;

		Color m_color = new Color(1f, 1f, 0.6f, 1f);

		protected void CreateLoot()
		{
			if ( m_LootPrefabs != null )
			{
				foreach ( LootConfig item in m_LootPrefabs )
				{
					if ( item == null )
					{
						continue;
					}
					
					var r = PoolUtil.InstantiateWithPool(item.gameObject).GetComponent<LootConfig>();
					r.LootPoint = m_lootPoint;
					r.LootRange = m_range;
					r.gameObject.SetActive(true);
				}
			}
			
			GameObject.Destroy(this);
		}

        private void OnDrawGizmosSelected()
        {
			// With the local-to-world matrix, m_lootPoint is drawn as an offset in this object's
			// local space.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = m_color;

			Gizmos.DrawSphere(this.m_lootPoint, 10f);

			if (this.m_range > 0.0f)
			{
				Gizmos.DrawWireSphere(this.m_lootPoint, this.m_range);
			}
        }
    }
}
