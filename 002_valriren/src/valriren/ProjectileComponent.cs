/*
 * Abstract base for pooled projectiles. Derived classes supply movement, hit detection, explosion
 * point and target list, and the base runs them in a fixed order each frame. When IsHit is true it
 * shows the explosion and damages targets, then destroys itself if destroyOnHit is set. Otherwise
 * it drops out once the target is gone, and then moves and turns. Spawning calls Initialize and
 * despawning calls CleanUp, which resets the target, the hit list and attackInfo so a reused
 * object starts fresh. A zero Vector3 serves throughout as the mark for an unset position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public abstract class ProjectileComponent : PvpBehaviour 
    {
        public float explosionEffectCD = 0.2f;
        /// <summary>
        /// This one field is filled by InitHitInfo and handed to every GetHit call, so a derived
        /// class that changes its hit value changes what later hits use.
        /// </summary>
        public HitInfo attackInfo = new HitInfo();
        public bool destroyOnHit = true;
        public bool rotateByCurve = true;
        public GameObject explosion;
        public DamageSource damageSouce;
        public float explosionDurationDamage;
        public float explosionDurationDamageCD;
        public float explosionDuration;

        protected Transform targetObjTrans;
        protected Transform senderObjTrans;
        /// <summary>
        /// Derived classes fill this list. In the base it is cleared only in CleanUp.
        /// </summary>
        public List<GameObject> m_hitTargets = new List<GameObject>();
        protected Vector3 targetPosition = Vector3.zero;
        protected Vector3 m_prePos = Vector3.zero;
        protected Vector3 m_curPos = Vector3.zero;

        protected abstract Vector3 NewPosition{get;}
        protected abstract Vector3 ExplosionPosition{get;}
        protected abstract bool IsHit{get;}
        protected abstract List<GameObject> HitTargets{get;}

        Transform m_transformCache;

        protected virtual void Initialize()
        {
            // Runs on Start and on every pool spawn, so anything added here may run several times
            // on one object.
            NGUITools.AddMissingComponent<FOWRenderers>(gameObject);
            if(SiegeConfig.hideProjectileObjectInHierarchy){
                gameObject.hideFlags = HideFlags.HideInHierarchy;
            }
        }

        protected virtual void CleanUp()
        {
            m_hitTargets.Clear();
            targetObjTrans = null;
            targetPosition = Vector3.zero;
            // attackInfo is reset in place for the next flight.
            attackInfo.Reset();
            m_prePos = m_curPos = Vector3.zero;
        }

        protected Transform transformCache 
        {
            get 
            {
                // Cached on first use, so later reads skip the transform lookup.
                if(m_transformCache == null){
                    m_transformCache = transform;
                }
                return m_transformCache;
            }
        }

        public virtual void SetTarget(GameObject target)
        {
            SetTarget(target == null ? null : target.transform);
        }

        public virtual void SetSender(Transform sender)
        {
            senderObjTrans = sender;
        }

        public virtual void SetTarget(Transform target)
        {
            targetObjTrans = target;
            if(target != null){
                targetPosition = targetObjTrans.position;
            }else{
                // With no target, the projectile aims at its own position.
                targetPosition = transformCache.position;
            }
            // A target within one unit of the origin counts as unset.
            if(Vector3.SqrMagnitude(targetPosition) < 1f ){//protected Vector3(Vector3.zero) from invalid initialization
                DestroySelf();
            }
            if(rotateByCurve)
            {
                LookAtDirection(targetPosition - transformCache.position);
            }
        }

        public virtual void SetTarget(Vector3 pos)
        {
            targetPosition = pos;
            targetObjTrans = null;
            if(rotateByCurve)
            {
                LookAtDirection(targetPosition - transformCache.position);
            }
        }

        public virtual void InitHitInfo(BaseUnit from, BaseUnit to)
        {
            if(from != null){
                senderObjTrans = from.transform;                
            }

            // Either side may be null, in which case a null battle is passed on for it.
            attackInfo.InitParam(from == null ? null : from.battle, to == null ? null : to.battle);
        }

        void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Registers for pool events once per object, so the spawn and despawn callbacks fire on
        /// every later reuse.
        /// </summary>
        protected override void RealAwake()
        {
            PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
            PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
        }

        void OnSpawned()
        {
            Initialize();
        }

        void OnDespawned()
        {
            CleanUp();
        }

        protected override void RealUpdate()
        {
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            if(IsHit)
            {
                ShowExplosion();
                NotifyHitTargets();
                // Without destroyOnHit, the projectile goes on to the target check and still moves
                // on the same frame.
                if(destroyOnHit)
                {
                    DestroySelf();
                    return;
                }
            }
            if(IsInvalidTarget)
            {
                DestroySelf();
                return;
            }
            UpdatePosition();
            UpdateRotation();
        }

        protected virtual bool IsInvalidTarget
        {
            get
            {
                // A destroyed target transform also compares equal to null, so this is true only
                // when neither a live transform nor a stored point remains.
                return targetObjTrans == null && targetPosition == Vector3.zero;
            }
        }

        protected virtual void UpdatePosition()
        {
            transformCache.position = NewPosition;
            m_prePos = m_curPos;
            m_curPos = transformCache.position;
        }

        protected virtual void UpdateRotation()
        {
            if(!rotateByCurve){
                return;
            }
            // Right after spawn there is no previous position, so turning waits until two
            // positions have been recorded.
            if(m_prePos == Vector3.zero || m_curPos == Vector3.zero){
                return;
            }
            Vector3 deltaPos = m_curPos - m_prePos;
            LookAtDirection(deltaPos);
        }

        protected void LookAtDirection(Vector3 dir)
        {
            if(dir == Vector3.zero){
                return;
            }
            // Vector3.Angle gives 0 to 180 degrees, so the sign is taken from y. A direction of
            // (0,-1,0) gives -90, and the object turns about Z only.
            float angle = Vector3.Angle(dir, Vector3.right);
            if (dir.y < 0)
            {
                angle = -angle;
            }
            transformCache.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        protected virtual void ShowExplosion()
        {
            if(explosion == null)
            {
                return;
            }
            Vector3 pos = ExplosionPosition;
            // A zero explosion point means none, and no effect is spawned.
            if(pos == Vector3.zero)
            {
                return;
            }
            GameObject newExplosion = PoolUtil.InstantiateWithPool(explosion, pos, explosion.transform.rotation);

            if (newExplosion)
            {
				// The explosion takes this projectile's tag. If it has a behaviour tree, the three
				// duration settings reach it through the blackboard under these key names.
				newExplosion.tag = tag;
                newExplosion.SetActive(true);

				NodeCanvas.BehaviourTrees.BehaviourTreeOwner treeOwner = newExplosion.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
				if(treeOwner != null)
				{
					treeOwner.blackboard.SetDataValue("explosionDurationDamage", 	explosionDurationDamage);
					treeOwner.blackboard.SetDataValue("explosionDurationDamageCD", 	explosionDurationDamageCD);
					treeOwner.blackboard.SetDataValue("explosionDuration", 			explosionDuration);
				}
            }
        }

        protected virtual void NotifyHitTargets()
        {
            List<GameObject> targets = HitTargets;
            for(int i = 0; i < targets.Count; ++i){
                BaseUnit to = UnitManager.GetUnit(targets[i]);
                if(to == null || to.battle == null){
                    continue;
                }

                to.battle.GetHit(attackInfo);
            }

            //clear in derived class, because some enemies may hit multipul times
        }

        protected virtual void DestroySelf()
        {
            // Hands the object back through PoolUtil instead of destroying it.
            PoolUtil.DestroyWithPool(gameObject);
        }
    }

}
