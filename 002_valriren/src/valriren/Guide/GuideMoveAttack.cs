/*
 * Multi-stage move-attack guide. OnStart hides the target, blocks battle touch input and waits for
 * the local player's first team placement. That event unsubscribes itself and schedules StartGuide
 * 0.5 s later. StartGuide pans the camera to the target, and 0.8 s after that MoveAttack shows the
 * target, subscribes to the trigger area, starts the guide panel and re-enables touch. Each
 * execute orders a move-attack at the pointer. The guide ends only when the trigger fires, and
 * Terminate removes that subscription.
 */
using valriren.UI;
using UnityEngine;

namespace valriren.Guide
{
    [AddComponentMenu("Siege/Guide/Move Attack")]
    public class GuideMoveAttack : GuideBase
    {
        public SpaceTrigger m_trigger;
        public GameObject m_target;
         #region property
        public override GuideName guideName { get { return GuideName.MoveAttack; } }
        public override GuideDialog dialog { get { return GuideDialog.Right; } }
        /// <summary>
        /// The highlight and the text are anchored on the trigger area rather than on this object.
        /// </summary>
        public override Vector3 center { get { return m_trigger.transform.position; } }
        public override Vector3 textPosition { get { return m_trigger.transform.position; } }



        UI_TouchOnTeam mTouch;

        #endregion

        protected override void OnStart()
        {
            base.OnStart();

            m_target.SetActive(false);

            //注册第一队伍放置事件
            PlayerManager.localPlayer.teamManager.OnTeamFirstPutIn += HandleOnTeamFirstPutIn;

            //禁用UI触发事件
                UI_Battle.SetTouchRespond(false);
          

        }
        void HandleOnTeamFirstPutIn(TeamLeader tl)
        {
            //更新注册的事件
            PlayerManager.localPlayer.teamManager.OnTeamFirstPutIn -=  HandleOnTeamFirstPutIn;

            Invoke("StartGuide", 0.5f);
        }

        void StartGuide()
        {
            if(CameraController.instance)
            {

                CameraController.instance.MoveTo(m_target.transform.position, 0.5f);
            }

            // The 0.8 s wait lets the 0.5 s camera pan finish before the target appears and input
            // comes back.
            Invoke("MoveAttack", 0.8f);
        }
        void MoveAttack()
        {
            //显示目标对象
            m_target.SetActive(true);
            //查找团队触发移动...
            mTouch= FindObjectOfType<UI_TouchOnTeam>();

            //注册的触发区域...
            if (m_trigger)
            {
                m_trigger.OnTriggerBeganCallback += HandleOnTriggerBegan;
            }

            //使用当前的引导状态
            UIGuide.Instance.StartGuide(this);

            //启用UI触发=
            UI_Battle.SetTouchRespond(true);
            
        }

        public override void OnExecute()
        {
            mTouch.TouchToMoveAttack(Input.mousePosition);
        }

        /// <summary>
        /// Unlike the base default of true. OnExecute only issues move orders, and completion comes
        /// from the trigger callback.
        /// </summary>
        public override bool isRespondOnce { get { return false; } }

        /// <summary>
        /// 成功移动到指定区域后触发的事件
        /// </summary>
        void HandleOnTriggerBegan(GridsTrigger gridTrigger)
        {
            StopGuide();
        }

        /// <summary>
        /// Runs from OnDestroy; unsubscribing keeps the trigger from calling back into a destroyed
        /// guide.
        /// </summary>
        protected override void Terminate()
        {
            if (m_trigger)
            {
                m_trigger.OnTriggerBeganCallback -= HandleOnTriggerBegan;
            }
            base.Terminate();
        }
    }
}
