/*
 * Moves a pooled object toward a target each frame and turns it to face its direction of travel in
 * the 2D plane. Subclasses supply the next position through NewPosition. RealUpdate writes that
 * position to the transform and keeps the previous and current positions, so UpdateRotation can
 * aim along the step just taken. A target can be set from a GameObject, a Transform or a point.
 * Pool spawn and despawn events reinitialize and reset the shared state, so a reused instance
 * starts fresh.
 */
using UnityEngine;

namespace valriren
{
    public abstract class BaseObjectMove : PvpBehaviour
    {
        protected const float reachDistance = 1.0f;
        public Transform targetTrans;
		public Vector3 targetPosition = Vector3.zero;
		public bool rotateToTangent = true;

        protected abstract Vector3 NewPosition { get; }

        public float speed = 100;
		
		protected Vector3 m_prePos = Vector3.zero;
		protected Vector3 m_curPos = Vector3.zero;
		
        protected virtual void Initialize()
        {
        }

        protected virtual void CleanUp()
        {
            targetTrans = null;
            targetPosition = Vector3.zero;
			m_prePos = Vector3.zero;
			m_curPos = Vector3.zero;
        }

        public virtual bool IsReachTarget
        {
            get
            {
                // Arrival is judged in 2D against targetPosition only, not targetTrans, so a
                // moving target is followed only if a subclass refreshes targetPosition.
                return Util2D.SqrDistance2DLogic(transform.position, targetPosition) < reachDistance;
            }
        }

        public virtual void SetTarget(GameObject target)
        {
            SetTarget(target != null ? target.transform : null);
        }

        public virtual void SetTarget(Transform target)
        {
            // The point overload clears targetTrans, so the transform has to be stored after that
            // call. A null target falls back to the current position, so the object stays where it
            // is.
            SetTarget(target != null ? target.position : transform.position);
            targetTrans= target;
        }

        public virtual void SetTarget(Vector3 pos)
        {
            targetPosition = pos;
            targetTrans= null;
			if (rotateToTangent)
            	LookAtDirection(targetPosition - transform.position);
        }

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
            UpdatePosition();
            UpdateRotation();
        }
		
		protected virtual void UpdatePosition()
		{
			m_prePos = m_curPos;
			m_curPos = transform.position = NewPosition;
		}

        protected virtual void UpdateRotation()
        {
			if (!rotateToTangent)
				return;
			// A zero vector stands for a position that has not been recorded yet, so the first
			// frame after spawn or CleanUp skips rotation. An object sitting exactly at the origin
			// is also not rotated from movement.
			if (m_prePos == Vector3.zero || m_curPos == Vector3.zero)
				return;
            LookAtDirection(m_curPos - m_prePos);
        }

        protected void LookAtDirection(Vector3 dir)
        {
            if (dir == Vector3.zero)
                return;
            // Vector3.Angle gives an unsigned 0 to 180 degree angle from +X. Negating it for
            // downward directions gives a signed Z rotation: for example, (0,-1,0) yields -90.
            float z = Vector3.Angle(dir, Vector3.right);
            if (dir.y < 0f)
                z = -z;
            transform.rotation = Quaternion.Euler(0, 0, z);
        }
    }
}
