/*
 * Wraps a FlowMgr that runs the update flow. UpdateSys passes itself to the FlowMgr as the
 * IUpdateSysCallBack, starts the flow on Enter, and forwards GameUpdate, OnGUI and teardown events
 * to it. Through the callback methods the flow can clear itself or switch to LoginSys.
 */
using UnityEngine;

namespace valriren{
    public class UpdateSysPara : SubSysPara
    {
        public UpdateSysPara()
            : base(SubSysType.Update)
        {
            ;
        }
    }
    
    public class UpdateSys : SubSys, IUpdateSysCallBack
    {
        private FlowMgr m_flow;
        
        public UpdateSys(ISubSysMgr callBack)
            : base(SubSysType.Update, callBack)
        {
            m_flow = new FlowMgr(this);
        }
        
        /// <summary>
        /// Explicit interface implementation: reachable only through an IUpdateSysCallBack
        /// reference, such as the one FlowMgr received in the constructor.
        /// </summary>
        void IUpdateSysCallBack.Clear()
        {
            m_flow.Clear();
        }
        
        void IUpdateSysCallBack.ChangeToLoginSys()
        {
            m_subSysMgr.SwitchSubSys(new LoginSysPara());
        }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);

            m_flow.Start();
        }

        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);

            m_flow.Update();
        }

        public override void OnGUI()
        {
            m_flow.OnGUI();
        }

        /// <summary>
        /// Overridden without calling base, so the base FixedUpdate never runs for this system.
        /// </summary>
        public override void FixedUpdate()
        {
            // do nothing
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            m_flow.OnDestroy();
        }

        public override void OnApplicationPause(bool isFocus)
        {
            base.OnApplicationPause(isFocus);

            // A pause with isFocus false gives the flow the same OnDestroy call as quitting does.
            if (!isFocus)
            {
                m_flow.OnDestroy();
            }
        }

        public override void OnApplicationQuit()
        {
            base.OnApplicationQuit();
            m_flow.OnDestroy();
        }
    }
}
