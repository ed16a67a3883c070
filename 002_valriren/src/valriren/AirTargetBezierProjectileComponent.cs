/*
 * Limits the projectile's hits to its one target. Each HitTargets read clears the reused
 * m_hitTargets list, then adds the target's GameObject only while it exists and is active in the
 * hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class AirTargetBezierProjectileComponent : BezierProjectileComponent 
    {
        protected override List<GameObject> HitTargets
        {
            get
            {
                if(null == targetObjTrans || !targetObjTrans.gameObject.activeInHierarchy)
                {
                    m_hitTargets.Clear();
                    return m_hitTargets;
                }

                m_hitTargets.Clear();
                m_hitTargets.Add(targetObjTrans.gameObject);
                return m_hitTargets;
            }
        }
    }

}
