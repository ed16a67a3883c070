/*
 * Base for unit components on the same GameObject as a BaseUnit. Initialize runs on awake and on
 * each pool spawn, and CleanUp runs on each despawn and on destroy, so subclasses must accept
 * repeated Initialize and CleanUp calls. RaiseEvent forwards to the unit with the unit as the
 * source.
 */
using UnityEngine;

namespace valriren
{
    [RequireComponent(typeof(BaseUnit))]
    public abstract class BaseUnitComponent : PvpSyncBehaviour
    {
        private BaseUnit mUnitOwner;

        public BaseUnit unit
        {
            get
            {
                // The unit is looked up on first access and then cached.
                return mUnitOwner ?? (mUnitOwner = GetComponent<BaseUnit>());
            }
        }

        public Player playerOwner
        {
            get
            {
                return unit ? unit.playerOwner : null;
            }
        }

        protected bool isApplicationQuiting;

        protected override void RealAwake()
        {
            Initialize();

            PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
            PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            CleanUp();
        }

        protected virtual void OnSpawned()
        {
            Initialize();
        }

        protected virtual void OnDespawned()
        {
            CleanUp();
        }

        public virtual void RaiseEvent(UnitEvent e, params object[] eventData)
        {
            if (unit)
                unit.RaiseUnitEvent(e, unit, eventData);
        }

        protected virtual void CleanUp() { }

        protected virtual void Initialize() { }

        protected virtual void OnPlayerOwnerChange() { }

        protected virtual void OnApplicationQuit()
        {
            // Set when the application quits, so subclasses can check it during teardown.
            isApplicationQuiting = true;
        }
    }
}
