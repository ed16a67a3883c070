/*
 * On impact this projectile deals no damage itself. Instead it spawns a pooled chain lightning at
 * the first target and hands it attackInfo, reduced by damageFactor and carrying the lightning
 * prefab's buff.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class LinearProjectileComponent_ChainLine : LinearProjectileComponent
    {
        public ChainLightning chainLighting;
        public float damageFactor = 0.6f;
        protected override void NotifyHitTargets()
        {
            List<GameObject> targets = HitTargets;
            if(targets.Count == 0 || chainLighting == null){
                return;
            }
            if(attackInfo == null || attackInfo.from == null || attackInfo.from.unit == null){
                return;
            }
            //new chain lighting
            GameObject chainObj = PoolUtil.InstantiateWithPool(chainLighting.gameObject);
            if(chainObj == null){
                return;
            }
            ChainLightning chainComp = chainObj.GetComponent<ChainLightning>();

            // With the default factor of 0.6, a hit value of 100 becomes 60, and the buff
            // probability is then set to 1.
            attackInfo.hitValue *= damageFactor;
            attackInfo.hitBuff = chainLighting.hitBuff;
            attackInfo.hitBuffProbability = 1;
            chainObj.SetActive(true);           
            // The chain starts from the first collected target only, and the sender unit's Tag
            // goes along with it.
            chainComp.Init(UnitManager.GetUnit(targets[0]), attackInfo, attackInfo.from.unit.Tag);

        }
    }
}
