/*
 * Resolves a projectile on its first update without moving it: IsHit is always true and the
 * position stays put. Instead of notifying targets directly, NotifyHitTargets spawns a pooled
 * chain lightning effect at the projectile and initializes it from the attack's source and target
 * units.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class ChainLightingProjectile : ProjectileComponent {
        public ChainLightning chainLightingPrefab;

		protected override Vector3 NewPosition
		{
			get{
				return transform.position;
			}
		}

		protected override Vector3 ExplosionPosition
		{
			get
			{
				return targetObjTrans != null ? targetObjTrans.position : transform.position;
			}
		}

		protected override bool IsHit
		{
			get{
				return true;
			}
		}

		protected override List<GameObject> HitTargets
		{
			get
			{
		        m_hitTargets.Clear();
		        if (targetObjTrans != null && targetObjTrans.gameObject.activeInHierarchy)
		            m_hitTargets.Add(targetObjTrans.gameObject);
		        return m_hitTargets;
			}
		}

	    protected override void NotifyHitTargets()
	    {
			if (chainLightingPrefab != null)
			{
				var chainLighting = PoolUtil.InstantiateWithPool(chainLightingPrefab, transform.position, chainLightingPrefab.transform.rotation)
	                    as ChainLightning;
				if (chainLighting != null)
				{
					chainLighting.gameObject.SetActive(true);
					// Init runs only when the attack info names both ends; otherwise the effect is
					// activated without being initialized.
					if (chainLighting != null && attackInfo != null
						&& attackInfo.from != null && attackInfo.to != null)
					{
						string tag = "Bullet_1";
						chainLighting.damageSource = DamageSource.Default;
						chainLighting.Init(attackInfo.from.unit, attackInfo.to.unit, tag);
					}
				}
			}
	    }
    }
}
