using UnityEngine;
using NodeCanvas.BehaviourTrees;


namespace valriren
{
    /// <summary>
    /// 
    /// the general action agent class, use its sub-class, you can add action combos to units or skill of players, etc
    /// 
    /// </summary>
    public class ActionAgent : BehaviourTree {

        public bool runOnStart = true;

        /// <summary>
        /// initialize
        /// </summary>
        protected override void Awake() {
            base.Awake();

            if (agent == null) {
                agent = transform;
            }

            // Start does not run again when a pooled object is reused, so spawning restarts the
            // tree here.
            PoolUtil.RegisterOnSpawnedEvent(this.gameObject, OnSpawned);
        }

        void Start() {
            OnStart();
        }

        void OnSpawned() {
            OnStart();
        }

        /// <summary>
        /// Start process
        /// </summary>
        protected virtual void OnStart() {
            // Skips when the tree is already running, so Start and a spawn callback together never
            // start it twice.
            if (runOnStart && (!isRunning))
                StartGraph();
        }

        /// <summary>
        /// receive unit event
        /// </summary>
        void OnUnitEvent(UnitEvent e) {
            // Tree listeners must match this exact string.
            SendEvent(e.ToString());
        }
    }
}
