/*
 * Stationary projectile that lays a line of pooled spikes toward a target. After SetTarget fixes a
 * direction, it spawns one spike spikeDistance further along every spikeInterval, and removes
 * itself once the laid distance passes maxDistance. Damage comes from the spikes' trigger
 * callbacks rather than the base hit cycle, which never fires because IsHit is always false. Each
 * struck object is damaged at most once per flight.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class Projectile_ArmsSpike : ProjectileComponent
    {
        public GameObject spikePrefab;
        public float spikeInterval = 0.3f;
        public float spikeDistance = 40;
        public float maxDistance = 500;
        protected float lastCreateTime;
        protected Vector3 targetDirection = Vector3.one;
        protected float distanceSum;
        protected bool isInited;
        protected float originDamage;

        protected float GetSpikeDamage(float origin, int count)
        {
            // count is the number of objects already hit. The first victim gets 0.6 of the stored
            // damage and the second 0.3, so for 100 that is 60 and then 30.
            return origin * (1 - (count - 1)) * 0.3f;
        }

        public override void SetTarget(GameObject go)
        {
            if(go == null){
                return;
            }
            targetDirection = (go.transform.position - transform.position).normalized;
            isInited = true;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Spikes start only after SetTarget has set isInited, and the interval is timed on the
            // PvpTime clock.
            if(PvpTime.time - lastCreateTime > spikeInterval && isInited){
                CreateNewSpike();
                lastCreateTime = PvpTime.time;
            }

            // With 40-unit steps and a 500 limit, the thirteenth spike lands at 520, and this
            // check then removes the projectile.
            if(distanceSum > maxDistance){
                DestroySelf();
            }
        }

        protected void CreateNewSpike()
        {
            if(spikePrefab == null){
                return;
            }
        
            GameObject target = PoolUtil.InstantiateWithPool(spikePrefab);
            TriggerEventDelegate comp = target.GetComponent<TriggerEventDelegate>();
            if(comp){
                // Every spike reports its trigger hits back to this projectile's OnHitCollider.
                comp.OnTriggerEnterCallback += OnHitCollider;
            }
            distanceSum += spikeDistance;
            // Spikes are measured from the projectile's current spot, which NewPosition keeps
            // fixed.
            target.transform.position = transform.position + distanceSum * targetDirection;
            target.SetActive(true);
        }

        protected override void CleanUp()
        {
            targetDirection = Vector3.one;
            lastCreateTime = 0;
            distanceSum = 0;
            isInited = false;
            originDamage = 0;
            base.CleanUp();
        }

        protected override void Initialize()
        {
            base.Initialize();
            if(attackInfo != null && attackInfo.from != null){
                // maxDistance is replaced by the attacker's attack range whenever attack info is
                // present at spawn.
                maxDistance = attackInfo.from.attackRange;
            }
        }

        protected override Vector3 ExplosionPosition
        {
            get 
            { 
                return transform.position;
            }
        }

        protected override bool IsHit
        {
            get {return false;}
        }

        protected override Vector3 NewPosition 
        {
            get { return transformCache.position; }
        }

        protected override List<GameObject> HitTargets
        {
            get { return m_hitTargets; }
        }

        protected override void NotifyHitTargets()
        {
  
        }

        protected void OnHitCollider(Component hit)
        {
            if(hit == null){
                return;
            }
            BaseUnit to = UnitManager.GetUnit(hit.gameObject);
            if(to == null || to.battle == null){
                return;
            }

            if(!m_hitTargets.Contains(hit.gameObject)){
                // The full hit value is stored on the first hit, before the line below overwrites
                // it.
                if(originDamage == 0 && attackInfo != null){
                    originDamage = attackInfo.hitValue;
                }
                // attackInfo.hitValue is overwritten per victim, so after the first hit only
                // originDamage still holds the original.
                attackInfo.hitValue = GetSpikeDamage(originDamage, m_hitTargets.Count);
                to.battle.GetHit(attackInfo);
                m_hitTargets.Add(hit.gameObject);
                to.RaiseUnitEvent(UnitEvent.BulletHit);
            }
        }
    }
}
