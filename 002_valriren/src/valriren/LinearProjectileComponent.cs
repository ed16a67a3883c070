/*
 * Moves a projectile in a straight line on the x/y plane toward a target transform, re-aiming each
 * step at the target's current position plus an offset chosen when the target is set. The
 * overrides supply the step position, hit test, hit list and explosion point to the
 * ProjectileComponent base. targetPositionOffset is state shared between SetTarget, which sets it,
 * and NewPosition, which reads it; CleanUp and every new SetTarget call reset it to zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class LinearProjectileComponent : ProjectileComponent
    {
        public float speed = 100f;
        /// <summary>
        /// Compared squared in IsHit, so the default 10 means a squared 2D distance below 100.
        /// </summary>
        private float hitDistance = 10f;

        private Vector3 targetPositionOffset = Vector3.zero;

        protected override void Initialize()
        {
            base.Initialize();
            gameObject.layer = LayerMask.NameToLayer("Trigger");
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            targetPositionOffset = Vector3.zero;
        }

        /// <summary>
        /// The offset is the target's random effect point minus its origin, so the projectile aims
        /// at that point as the target moves; targets without an EffectComponent get a zero offset.
        /// </summary>
        public override void SetTarget(Transform target)
        {
            base.SetTarget(target);
            targetPositionOffset = Vector3.zero;
            if (target != null)
            {
                EffectComponent ec = target.GetComponent<EffectComponent>();
                if (ec)
                {
                    Vector3 rpos = ec.randomEffectPosition;
                    targetPositionOffset = rpos - target.position;
                }
            }
        }

        protected override Vector3 NewPosition
        {
            get
            {
                if (targetObjTrans != null)
                {
                    // A deactivated target is dropped, and the projectile keeps flying to the last
                    // stored targetPosition.
                    if(!targetObjTrans.gameObject.activeInHierarchy)
                    {
                        targetObjTrans = null;
                    }
                    else if (targetObjTrans.position != Vector3.zero)
                    {
                        targetPosition = targetObjTrans.position + targetPositionOffset;
                    }
                }

                Vector3 direction = targetPosition - transformCache.position;
                // Zeroing z before normalizing keeps speed fully on the x/y plane.
                direction.z = 0;
                direction = direction.normalized;
                var delta = direction * speed * PvpTime.deltaTime;
                // Snaps to the target instead of overshooting: with speed 100 and deltaTime 0.02
                // the step is 2 (squared 4), so at a squared remaining distance of 3 it returns
                // targetPosition.
                if (delta.sqrMagnitude > Util2D.SqrDistance2DLogic(targetPosition, transformCache.position, true))
                {
                    return targetPosition;
                }

                return transform.position + delta;
            }
        }

        protected override Vector3 ExplosionPosition
        {
            get 
            {
                Vector3 result = transformCache.position;
                EffectBase eb = explosion.GetComponent<EffectBase>();
                BaseUnit targetUnit = null;
                if (targetObjTrans != null)
                {
                    targetUnit = UnitManager.GetUnit(targetObjTrans.gameObject);//targetPosition有可能不是unit的位置
                }
                if (targetUnit != null && eb != null && targetUnit.effectCom != null)
                {
                    if (!targetUnit.effectCom.CheckCustomEffectCD(explosion, explosionEffectCD))
                        return Vector3.zero;
                    result = targetUnit.effectCom.GetEffectPosition(false, eb.useEffectAreaOffset, eb.useEffectAreaRandom);
                }
                return result;
            }
        }
        protected override bool IsHit { get { return Util2D.SqrDistance2DLogic(transformCache.position, targetPosition, false) < hitDistance*hitDistance; } }
        protected override List<GameObject> HitTargets
        {
            get 
            {
                // The shared m_hitTargets list is reused and cleared on each read, so it holds at
                // most the single live target.
                if (targetObjTrans == null || !targetObjTrans.gameObject.activeInHierarchy)
                {
                    m_hitTargets.Clear();
                    return m_hitTargets;
                }

                m_hitTargets.Clear();
                m_hitTargets.Add(targetObjTrans.gameObject);
               
                return m_hitTargets; 
            }
        }

        protected override void ShowExplosion()
        {
            // No explosion is shown once the target is gone or inactive.
            if (targetObjTrans == null || !targetObjTrans.gameObject.activeInHierarchy)
            {
                return;
            }

            base.ShowExplosion();
        }
    }
}
