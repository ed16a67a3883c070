/*
 * Flies a skill projectile along a Bezier curve from sender to a single target, bending to one
 * side and homing onto a randomized spot on the target. GetControlPoint fixes the side, offsets
 * and bend once. It also records an offset from the target's origin, taken from the target
 * EffectComponent's random effect position. NewPosition then eases along the curve and blends
 * toward the target's current position plus that offset. The projectile destroys itself once the
 * target is gone, inactive or dead, and shows no explosion when the target is gone or inactive.
 */
using valriren;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 战斗机 单位2 技能攻击时的抛物线
    /// </summary>
    public class FighterSkillBezierProjectileComponent : BezierProjectileComponent
    {
        /// <summary>
        /// 向左飞
        /// </summary>
        public bool left;

        private Vector3 m_targetPositionOffset;

        /// <summary>
        /// 目标点简单的偏移量
        /// </summary>
        public float horizontalOffset = 100;
        public float verticalOffset = 150;

        public float horizontalRandom = 30;
        public float verticalRandom = 40;

        /// <summary>
        /// Only the tracked target can be hit, and nothing once it is missing or inactive; the
        /// shared list is cleared and refilled on every read.
        /// </summary>
        protected override List<GameObject> HitTargets
        {
            get
            {
                if (targetObjTrans == null || !targetObjTrans.gameObject.activeInHierarchy)
                {
                    m_hitTargets.Clear();
                    return m_hitTargets;
                }
                else
                {
                    m_hitTargets.Clear();
                    m_hitTargets.Add(targetObjTrans.gameObject);
                    return m_hitTargets;
                }
            }
        }

        protected override Vector3 GetControlPoint(Vector3 start, Vector3 end)
        {
            start.z = 0;
            end.z = 0;

            Vector3 dir, upDir, rightDir0, rightDir;

            // With the defaults, vOffset lies in 150 ± 40 and hOffset in 100 ± 30.
            float vOffset = verticalOffset + PseudoRandom.Range(-verticalRandom, verticalRandom);
            float hOffset = horizontalOffset + PseudoRandom.Range(-horizontalRandom, horizontalRandom);
    
            dir = (end - start).normalized;
            upDir = dir * vOffset;
            // The side flips with the left flag and with the direction of travel. When both sender
            // and target transforms exist, their positions decide the direction instead of start
            // and end.
            rightDir0 = left != start.x < end.x ? Vector3.back : Vector3.forward;
            if(senderObjTrans != null && targetObjTrans != null)
            {
                rightDir0 = left != senderObjTrans.position.x < targetObjTrans.position.x ? Vector3.back : Vector3.forward;
            }
            // Crossing a Z-axis vector with the in-plane direction gives the perpendicular within
            // the XY plane, scaled to hOffset.
            rightDir = (Vector3.Cross(rightDir0, upDir)).normalized * hOffset;

            targetPosition = end;
            
            EffectComponent effect = targetObjTrans.GetComponent<EffectComponent>();
            if (effect)
            {   
                Vector3 randomPos = effect.randomEffectPosition;
                m_targetPositionOffset = randomPos - targetObjTrans.position;
            }

            // The control point lies vOffset behind the start, opposite the travel direction, and
            // hOffset to the side. It is then raised by bendFactor times yStandardOffset times the
            // horizontal distance divided by xStandardOffset.
            Vector3 controlPoint = start - upDir + rightDir;
            float yOffset = bendFactor * yStandardOffset * Mathf.Abs(start.x - end.x) / xStandardOffset;
            Vector3 offset = new Vector3(0f, yOffset, 0f);

            return controlPoint + offset;
        }

        protected override Vector3 NewPosition
        {
            get
            {
                // Squaring time makes the projectile start slowly. Example: halfway through the
                // flight the curve parameter is 0.25, and the same value weights the blend, so at
                // the end the position is exactly the target plus offset.
                var normalizedTime = Mathf.Clamp01(t / m_TotalTime);
                float y = normalizedTime * normalizedTime;
                Vector3 newPosition = bezierCurve.GetPoint(y);
                if (targetObjTrans != null && targetObjTrans.gameObject.activeInHierarchy)
                {
                    // A target at or within one unit of the world origin keeps the last known
                    // targetPosition.
                    if(targetObjTrans.position.sqrMagnitude > 1)
                    {
                        targetPosition = targetObjTrans.position;
                    }
                }
                newPosition = Vector3.Lerp(newPosition, targetPosition + m_targetPositionOffset, y);
                return newPosition;
            }
        }

        protected override void UpdatePosition()
        {
            base.UpdatePosition();

            if (targetObjTrans == null || !targetObjTrans.gameObject.activeInHierarchy)
            {
                DestroySelf();
            }
            else
            {
                BaseUnit unit = UnitManager.GetUnit(targetObjTrans.gameObject);
                if (unit == null || unit.isDead)
                {
                    DestroySelf();
                }
            }
        }

        protected override void ShowExplosion()
        {
            if (targetObjTrans == null || !targetObjTrans.gameObject.activeInHierarchy)
            {
                return;
            }
            base.ShowExplosion();
        }
    }
}
