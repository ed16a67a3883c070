/*
 * Fires an arcing projectile at a ground spot and marks the landing point with an alert effect.
 * SetTarget spawns the alert at targetPosition, setting its alert type from the relationship
 * between the local player and this projectile's owner tag; CleanUp returns the alert to the pool.
 * The hit list is every non-flying Unit within damageRadius whose tag maps to a different player.
 */
using valriren;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 对地面目标发射的抛物线攻击
    /// </summary>
    public class GroundTargetBezierProjectileComponent : BezierProjectileComponent
    {   
        /// <summary>
        /// 提示敌方单位起飞的区域提示贴图
        /// </summary>
        public EffectBase alertEffectPrefab;

        protected EffectBase alertEffect;

        protected override List<GameObject> HitTargets
        {
            get
            {
                m_hitTargets.Clear();
                Player player = PlayerManager.GetPlayer(gameObject.tag);
                // Players are resolved from game object tags. Objects whose BaseUnit is not a
                // Unit, flying units and units of this projectile's own player are left out.
                GridsTrigger[] checkList = GridsTrigger.GetDetectedInRange(gameObject.transform.position, damageRadius);
                for (int i = 0; i < checkList.Length; i++)
                {
                    BaseUnit unit = UnitManager.GetUnit(checkList[i].gameObject);
                    Player itemPlayer = PlayerManager.GetPlayer(checkList[i].gameObject.tag);
                    if (unit is Unit && itemPlayer != player && !unit.isFlyUnit)
                    {
                        m_hitTargets.Add(checkList[i].gameObject);
                    }
                }
                return m_hitTargets;
            }
        }

        public override void SetTarget(GameObject go)
        {
            // The alert is created after the base call and reads targetPosition, which is treated
            // as "no target" when it equals Vector3.zero.
            base.SetTarget(go);
            CreateAlertEffect(go);
        }

        protected void CreateAlertEffect(GameObject target)
        {
            if (alertEffectPrefab == null || targetPosition == Vector3.zero)
            {
                return;
            }
            // 先创建抛物线终点的区域显示
            var alertEffectGo = PoolUtil.InstantiateWithPool(alertEffectPrefab.gameObject, targetPosition);
            alertEffect = alertEffectGo.GetComponent<EffectBase>();
            if (alertEffect)
            {
                alertEffect.Play();
            }
            AttackAlertEffect aaEffect = alertEffectGo.GetComponent<AttackAlertEffect>();
            if(aaEffect)
            {
                PlayerTag playerTag = PlayerManager.localPlayer.playerTag;
                // The projectile's tag must match a PlayerTag member name, or Enum.Parse throws.
                PlayerTag targetPlayerTag = (PlayerTag)Enum.Parse(typeof(PlayerTag), gameObject.tag);
                aaEffect.SetAlertType(PlayerSetting.GetRelationship(playerTag, targetPlayerTag));
            }
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            if (alertEffect != null)
            {
                // The alert is released to the pool and forgotten, so a reused projectile doesn't
                // release it twice.
                PoolUtil.DestroyWithPool(alertEffect.gameObject);
                alertEffect = null;
            }
        }
    }
}
