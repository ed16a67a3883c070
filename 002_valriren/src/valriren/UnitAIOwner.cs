/*
 * Drives one unit's AI from the level's update queue. Enabling registers UpdateAI with
 * QueueUpdator, lazily finds the Unit on this GameObject, creates the state machine and the
 * UnitAI, and resets to Stand; disabling unregisters. Each queued call updates the state machine
 * first and then lets the AI decide, unless enableAI is off.
 */
using UnityEngine;

namespace valriren
{
    public class UnitAIOwner : BaseFSMOwner<UnitAIOwner>
    {
        public Unit unit = null;
        public UnitAI ai = null;

        [SerializeField]
        protected bool enableAI = true;

        #region UnityCallbacks

        /// <summary>
        /// 重载：object enable时会被调用
        /// 注册自己到 QueueUpdator
        /// 初始化
        /// </summary>
        protected override void OnEnable()
        {
            if (LevelSingleton<QueueUpdator>.Instance != null)
            {
                LevelSingleton<QueueUpdator>.Instance.AddMethod(UpdateAI, ActionGroupID.AIGroup);
            }

            // 初始化 unit
            if (unit == null)
            {
                unit = UnitManager.GetUnit(gameObject) as Unit;
            }

            // 初始化 fsm
            if (m_fsm == null)
            {
                // Created before UnitAI.Initialize, which takes its machine from unit.aiOwner.FSM.
                m_fsm = new FiniteStateMachine<UnitAIOwner>(this);
            }

            // 初始化 ai
            if (ai == null)
            {
                ai = new UnitAI();
                ai.Initialize(unit);
            }

            // Runs on every enable, so a re-enabled unit restarts from Stand even though its unit,
            // machine and AI are reused.
            FSM.SetCurrentState(UnitAIState_Stand.Instance);
            
        }

        /// <summary>
        /// 重载：当monoBehavior  它所属的游戏体 desabled后将会调用这个函数
        /// 从 QueueUpdator 注销
        /// </summary>
        protected override void OnDisable()
        {
            if (LevelSingleton<QueueUpdator>.Instance != null)
            {
                LevelSingleton<QueueUpdator>.Instance.RemoveMethod(UpdateAI, ActionGroupID.AIGroup);
            }
        }

        /// <summary>
        /// 注册给QueueUpdator 的方法，QueueUpdator每帧会调用
        /// 更新 fsm and ai
        /// </summary>
        protected void UpdateAI()
        {
            if (!enableAI)
            {
                return;
            }
            if (m_fsm != null)
            {
                m_fsm.Update();
            }

            if (ai != null)
            {
                ai.Update();
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when the flag already matches. Turning AI off puts the unit in Stun, which
        /// stops moving, attacking and morphing; turning it on returns the unit to Stand.
        /// </summary>
        public void EnableAI(bool enabled)
        {
            if (enableAI == enabled)
            {
                return;
            }

            enableAI = enabled;
            // 启用AI
            if (ai == null)
            {
                return;
            }

            if (enableAI)
            {
                ai.Stand();
            }
            else
            {
                ai.Stun();
            }
        }

    }//UnitAIOwner
}//namespace
