/*
 * Base component for custom alert dialogs. In Start it creates a UIAlert from m_alertPrefab under
 * its own transform and routes the alert's close and shown events to virtual hooks. Subclasses
 * take part through hooks that run in a fixed order: OnAwake in Awake, then OnStart and
 * SetUIValues in Start, and Terminate on destroy. The protected properties pass straight through
 * to the created alert.
 */
using UnityEngine;
using valriren;

namespace valriren.UI.Framework.External
{
    public class UICustomAlert : MonoBehaviour
    {
        public GameObject m_alertPrefab;

        protected UIAlert mAlert;


        #region 公共接口
        public void CloseImmediatly()
        {
            Close();
        }
        #endregion



        #region 脚本生命周期
        void Awake()
        {
            OnAwake();
        }

        /// <summary>
        /// Builds the alert before any subclass hook that could touch it. The order is: create,
        /// subscribe, reset scale to one, OnStart, then SetUIValues, so SetUIValues sees whatever
        /// OnStart prepared.
        /// </summary>
        void Start()
        {
            mAlert = UIAlert.Create(this.transform, m_alertPrefab);
            EventDelegate.Add(mAlert.onClose, OnClose);
            EventDelegate.Add(mAlert.onShown, OnShown);

            transform.localScale = Vector3.one;

            OnStart();

            SetUIValues();
        }

        /// <summary>
        /// Unsubscribes only if Start created an alert, but Terminate runs in every case.
        /// </summary>
        void OnDestroy()
        {
            if(mAlert)
            {
                EventDelegate.Remove(mAlert.onClose, OnClose);
                EventDelegate.Remove(mAlert.onShown, OnShown);
            }
            
            Terminate();
        }
        #endregion

        #region Alert属性
        /// <summary>
        /// Title, Message and Depth dereference mAlert directly, so they must not be used before
        /// Start (for example in OnAwake), when mAlert is still null.
        /// </summary>
        protected string Title
        {
            get
            {
                return mAlert.Title;
            }
            set
            {
                mAlert.Title = value;
            }
        }

        protected string Message
        {
            get
            {
                return mAlert.Message;
            }
            set
            {
                mAlert.Message = value;
            }
        }

        protected int Depth
        {
            get
            {
                return mAlert.Depth;
            }
            set
            {
                mAlert.Depth = value;
            }
        }

        protected bool enableCancel
        {
            set
            {
                mAlert.enableCancel = value;
            }
        }

        protected bool enableClose
        {
            set
            {
                mAlert.enableClose = value;
            }
        }

        /// <summary>
        /// Write-only shortcut that sets enableClose and enableCancel to the same value.
        /// </summary>
        protected bool userInteractionEnabled
        {
            set
            {
                this.enableClose = value;
                this.enableCancel = value;
            }
        }
        #endregion

        #region Alert事件
        /// <summary>
        /// The check lets subclasses call Close before Start has created the alert without
        /// throwing.
        /// </summary>
        protected void Close()
        {
            if(mAlert)
            {
                mAlert.Close();
            }
        }

        protected virtual void OnAwake()
        {

        }

        protected virtual void OnStart()
        {

        }

        protected virtual void Terminate()
        {

        }

        protected virtual void OnClose()
        {

        }

        protected virtual void OnShown()
        {

        }
        #endregion

        #region 界面元素设置
        /// <summary>
        /// Last step of Start, called after OnStart, for filling in the alert's title, message and
        /// other visible values.
        /// </summary>
        protected virtual void SetUIValues()
        {
            
        }
        #endregion
    }
}
