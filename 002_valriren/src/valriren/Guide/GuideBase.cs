/*
 * Base component for one tutorial guide step. It hides its own object in Awake, loads the guide
 * panel under the UI camera in Start, and then calls the subclass hook. Subclasses override the
 * virtual properties to describe the step's direction, shade, positions, size and expected
 * gesture, and put the step's action in OnExecute. StopGuide stops the panel, runs OnFinish and
 * destroys the object. The OnDestroy that follows calls Terminate, so subclasses can unregister
 * their handlers there.
 */
using ZenneRex.GameServerSDK;
using UnityEngine;
using UnityEngine.UI;

namespace valriren.Guide
{
    /// <summary>
    /// 系统新手引导
    /// </summary>
    public class GuideBase : MonoBehaviour
    {
        #region property

        public virtual GuideName guideName { get { return GuideName.None; } }

        #endregion

        #region public fields


        public Vector2 m_guideSize;
        /// <summary>
        /// Defaults to an empty delegate, so StopGuide can call it without a null check.
        /// </summary>
        public System.Action OnFinish = () => { };

        #endregion

        #region MonoBehaviour function


        /// <summary>
        /// Because the object is deactivated here, Start (and so OnStart) runs only once something
        /// activates it again.
        /// </summary>
        void Awake()
        {
            //默认初始化时就隐藏游戏对象
            gameObject.SetActive(false);

            OnAwake();
        }

        void Start()
        {

            //加载引导面板对象
            UIGuide.Load(UICamera.mainCamera.gameObject);

            OnStart();
        }

        void OnDestroy()
        {
            Terminate();
        }

        #endregion

        #region custom function
        
        virtual protected void OnAwake()
        { }
        virtual protected void OnStart()
        { }
        virtual protected void Terminate()
        { }

        /// <summary>
        /// 停止新手引导，便面新手引导被循环显示
        /// </summary>
        protected void StopGuide()
        {
            // The panel may not exist, so Stop is called only when an instance is present.
            if (UIGuide.Instance)
            {
                UIGuide.Instance.Stop();
            }

            //回调
            OnFinish();
            //销毁当前引导
            UnityEngine.GameObject.Destroy(this.gameObject);
        }
        #endregion

        #region abstract
        /// <summary>
        /// 当前引导的方向
        /// </summary>
        public virtual GuideDialog dialog { get { return GuideDialog.Left; } }

        public virtual bool isRespondOnce { get { return true; } }
        public virtual bool isShowShade { get { return true; } }

        /// <summary>
        /// 文本位置
        /// </summary>
        public virtual Vector3 textPosition { get { return transform.position; } }
        /// <summary>
        /// 目标中心
        /// </summary>
        public virtual Vector3 center { get { return transform.position; } }
        /// <summary>
        /// Returns the inspector value m_guideSize unless a subclass overrides it.
        /// </summary>
        public virtual Vector2 size { get { return m_guideSize; } }

        /// <summary>
        /// 指定要响应的事件类型...
        /// </summary>
        public virtual GuideEventType eventType { get { return GuideEventType.Click; } }

        /// <summary>
        /// Does nothing by default; each subclass puts its response to the player's gesture here.
        /// </summary>
        public virtual void OnExecute()
        { }
        #endregion
    }
}
