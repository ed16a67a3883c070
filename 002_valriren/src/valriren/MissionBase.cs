/*
 * Lifecycle base for missions that keep a status. Start calls Init, which sets the status to
 * progress; Update forwards to OnUpdate; OnDestroy calls Terminate so subclasses can drop
 * subscriptions. end disables the component, which stops further OnUpdate calls.
 */
using UnityEngine;

namespace valriren
{
    public abstract class MissionBase : MonoBehaviour
    {
        protected MissionStatus status;

        public virtual bool IsComplete()
        {
            // A terminal status is final. Otherwise Clearing lets the subclass re-evaluate before
            // the status is read again.
            if (status == MissionStatus.complete)
            {
                return true;
            }
            Clearing();
            return status == MissionStatus.complete;
        }

        public virtual bool IsFail()
        {
            if (status == MissionStatus.fail)
            {
                return true;
            }
            Clearing();
            return status == MissionStatus.fail;
        }

        protected virtual void Clearing()
        {
        }

        protected virtual void Init()
        {
            status = MissionStatus.progress;
        }

        protected virtual void Terminate()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected void end()
        {
            this.enabled = false;
        }

        void Start()
        {
            Init();
        }

        void Update()
        {
            OnUpdate();
        }

        void OnDisable()
        {
            UniLog.Log("MissionBase OnDisable");
        }

        void OnDestroy()
        {
            UniLog.Log("MissionBase OnDestroy");
            Terminate();
        }
    }
}
