/*
 * Straight-line piercing projectile that flies along a fixed direction for moveTime seconds and is
 * not removed on hit. Each frame the base update first applies hits collected on the previous
 * frame, then moves the projectile, and CheckHitTargets gathers new enemies from the GridsTrigger
 * into m_hitTargets for the next frame. hitedTargers remembers which units were already struck, so
 * each enemy is damaged once. It is emptied when the object goes back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class LinearProjectileComponent_DirectionMove : LinearProjectileComponent
    {
        public float moveTime = 5f;
        protected float startTime; 
        public float offset;
        protected Vector3 targetDirection = Vector3.one;
        protected HashSet<BaseUnit> hitedTargers = new HashSet<BaseUnit>();
        protected GridsTrigger gridTrigger;

        protected override void Initialize()
        {
            startTime = PvpTime.time;
            destroyOnHit = false;
            // Pushes the start point forward by offset along targetDirection as it stands when
            // this runs.
            transform.position += targetDirection * offset;
            gridTrigger = GetComponent<GridsTrigger>();
        }

        protected override void CleanUp()
        {
            hitedTargers.Clear();
            base.CleanUp();
        }

        protected override bool IsInvalidTarget 
        {
            get 
            {
                //always go till end
                return false;
            }
        }

        public override void SetTarget(Vector3 dir)
        {
            // The vector is used as given, so its length scales the travel speed in NewPosition.
            // targetObjTrans is cleared so no object is followed.
            targetDirection = dir;
            targetObjTrans = null;
        }

        public override void SetTarget(GameObject go)
        {
            if(go == null){
                return;
            }
            // The direction is fixed once from the current positions, and later movement of the
            // target is ignored.
            targetDirection = (go.transform.position - transform.position).normalized;
            targetObjTrans = null;
        }

        protected override Vector3 NewPosition 
        {
            get 
            {
                return transform.position + targetDirection * PvpTime.deltaTime * speed;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Lifetime is measured from Initialize on the PvpTime clock.
            if(PvpTime.time - startTime > moveTime){
                DestroySelf();
            }

            CheckHitTargets();
        }

        protected void CheckHitTargets()
        {
            if(gridTrigger == null || attackInfo == null || attackInfo.from == null){
                return;
            }
            BaseUnit from = attackInfo.from.unit;
            Component[] all = gridTrigger.GetFixedTriggersArray();

            // Only the first nContained entries of the fixed array are live for this frame.
            for(int i = 0; i < gridTrigger.nContained; ++i){
                Component item = all[i];
                if(item == null){
                    continue;
                }
                BaseUnit to = UnitManager.GetUnit(item.gameObject);
                if(to == null || to.battle == null){
                    continue;
                }
                // The HashSet keeps a unit from being hit again on later frames while it stays
                // inside the trigger.
                if(to.IsEnemy(from) && !hitedTargers.Contains(to)){
                    //hit effect handle in NotifyHitTargets
                    m_hitTargets.Add(to.gameObject);
                    hitedTargers.Add(to);
                }
            }
        }

        protected override bool IsHit 
        {
            get 
            {
                return m_hitTargets.Count > 0;
            }
        }

        protected override List<GameObject> HitTargets 
        {
            get { return m_hitTargets; }
        }

        protected override void NotifyHitTargets()
        {
            List<GameObject> targets = HitTargets;
            for(int i = 0; i < targets.Count; ++i){
                BaseUnit to = UnitManager.GetUnit(targets[i]);
                if(to == null || to.battle == null){
                    continue;
                }

                to.battle.GetHit(attackInfo);
            }

            // Raised once per batch of hits rather than per target, and a receiver is optional.
            SendMessage("OnUnitEvent", UnitEvent.BulletHit, SendMessageOptions.DontRequireReceiver);

            //clear
            m_hitTargets.Clear();
        }
    }
}
