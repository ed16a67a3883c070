/*
 * Splash variant of the linear projectile. On impact it gathers every enemy unit standing in grid
 * cells around the projectile, scales the shared attack value by the number of targets, and
 * applies that one HitInfo to each target. The target list is rebuilt on each read of HitTargets
 * and emptied again after notifying.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class LinearProjectileComponent_AOE : LinearProjectileComponent
    {
        public float aoeRange = 50;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_hitTargets.Clear();
        }

        protected override List<GameObject> HitTargets
        {
            get 
            {
                m_hitTargets.Clear();
                //find targets in aoe grids
                GridsTrigger[] detect = GridsTrigger.GetDetectedInRange(transform.position, Mathf.CeilToInt(aoeRange/SiegeConfig.gridSize));
                if (detect == null || detect.Length == 0){
                    return m_hitTargets;
                }

                foreach(var item in detect){
                    if(item != null && IsEnemyUnit(item.gameObject)){
                        m_hitTargets.Add(item.gameObject);
                    }
                }

                return m_hitTargets;
            }
        }

        bool IsEnemyUnit(GameObject go)
        {
            BaseUnit to = UnitManager.GetUnit(go);
            if(to == null || to.battle == null){
                return false;
            }

            // Enemy status is judged against the projectile's own owner, not against the unit it
            // was aimed at.
            return PlayerSetting.IsEnemy(to.playerOwner, UtilGO.GetPlayerOwner(gameObject));
        }

        protected override void NotifyHitTargets()
        {
            // HitTargets is read once here, because each read clears the list and runs a new grid
            // query.
            List<GameObject> targets = HitTargets;

            //aoe cal
            CalAoeDamage(attackInfo, targets.Count);

            for(int i = 0; i < targets.Count; ++i){
                BaseUnit to = UnitManager.GetUnit(targets[i]);
                if(to == null || to.battle == null){
                    continue;
                }

                to.battle.GetHit(attackInfo);

            }
            //clear
            m_hitTargets.Clear();
        }

        void CalAoeDamage(HitInfo info, int targetNum)
        {
            if(targetNum == 0 || info == null){
                return;
            }

            // Total damage grows by 15% per target but is split evenly. With a value of 100 and 4
            // targets, 100 × 1.6 / 4 = 40 each, and a lone target takes 115. This writes into
            // attackInfo, so it must run before the hits below.
            info.hitValue = info.hitValue * (1f + 0.15f*targetNum) / targetNum;
        }

    }
}
