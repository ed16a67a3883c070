/*
 * Carries damage from a sender to a target for a pooled bullet and leaves flight to a
 * BaseObjectMove on the same object. SetBullet records target, sender and damage and hands the
 * target to the movement. Each frame OnUpdate asks IsHit; once it is true, GetHit is sent with
 * hitInfo to the objects in HitTargets, a BulletHit unit event is raised and the object goes back
 * to the pool. Spawn runs Initialize to find the movement, and despawn runs CleanUp to clear
 * per-shot state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class BulletComponent : PvpBehaviour
    {
        protected BaseObjectMove movement;
        protected GameObject targetObj;
        protected GameObject senderObj;

        public HitInfo hitInfo = new HitInfo();
        public float damage = 10;

        void Start()
        {
            Initialize();
        }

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
			base.RealUpdate();
			OnUpdate();
		}

        protected virtual void Initialize()
        {
            NGUITools.AddMissingComponent<FOWRenderers> (gameObject);
			if (SiegeConfig.hideProjectileObjectInHierarchy)
            	gameObject.hideFlags = HideFlags.HideInHierarchy;
            // SetBullet has to come after this lookup, otherwise the target is never handed to the
            // movement. With no movement found, IsHit is true at once and the bullet resolves on
            // its first update.
            movement = GetComponent<BaseObjectMove>();
        }

        protected virtual void CleanUp()
        {
            // hitInfo is replaced with a fresh instance here, so a reused bullet starts with clean
            // hit info.
            hitInfo = new HitInfo();
            targetObj = null;
            senderObj = null;
        }

        protected virtual bool IsHit
        {
            get{
                return movement == null || movement.IsReachTarget;
            }
        }

        protected virtual List<GameObject> HitTargets
        {
            get
            {
                // Subclasses that reach NotifyHitTargets must override this, since the loop there
                // reads Count from the returned list.
                return null;
            }
        }

        public virtual void SetBullet(GameObject target, GameObject sender, float damage)
        {
            targetObj = target;
            senderObj = sender;
            this.damage = damage;
            if ((bool)movement)
            {
                movement.SetTarget(target);
            }
        }

        protected void SetBullet(Vector3 targetPos, GameObject sender, float damage)
        {
            targetObj = null;
            senderObj = sender;
            this.damage = damage;
            if ((bool)movement)
            {
                movement.SetTarget(targetPos);
            }
        }

        public virtual void InitHitInfo(BaseUnit u)
        {
            if (u != null)
                senderObj = u.gameObject;
            // A null unit still reinitializes the hit info with a null battle and leaves senderObj
            // unchanged.
            hitInfo.InitParam(u != null ? u.battle : null);
        }

        protected virtual void OnUpdate()
        {
            // Once IsHit is true, every target is notified and the bullet is removed in the same
            // update.
            if (IsHit)
            {
                NotifyHitTargets();
                DestroySelf();
            }
        }

        protected virtual void NotifyHitTargets()
        {
            List<GameObject> hitTargets = HitTargets;
            for (int i = 0; i < hitTargets.Count; ++i)
            {
                GameObject hit = hitTargets[i];
                if (hit != null)
                    hit.SendMessage("GetHit", hitInfo, SendMessageOptions.DontRequireReceiver);
            }
            // The BulletHit event goes to components on the bullet's own object, not to the
            // targets. DontRequireReceiver lets the call pass silently when nothing handles it.
            SendMessage("OnUnitEvent", UnitEvent.BulletHit, SendMessageOptions.DontRequireReceiver);
        }

        protected virtual void DestroySelf()
        {
            PoolUtil.DestroyWithPool(gameObject);
        }
    }
}
