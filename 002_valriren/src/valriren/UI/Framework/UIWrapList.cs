/*
 * Base component for recycled scrolling lists. In Awake it finds a child UIResableWrapContent and
 * registers itself as that content's IWrapList. The content then asks for counts and sizes and
 * calls UpdateItem for each reused row. For about half a second after Start, Update re-applies
 * ResetPosition every frame, then fires OnPositionResetOK and disables itself. A ScrollToIndex
 * call suppresses this and disables it on the next frame.
 */
using System;
using UnityEngine;

namespace valriren.UI.Framework
{
    public class UIWrapList : MonoBehaviour
                            , IWrapList
    {
        /// <summary>
        /// 列表项多出cell建议做是否重定位，由于之前项目不此方法不需重定位，所以默认是true
        /// </summary>
        public bool m_isAdapteContent = true;
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        public Action OnListMoved = () => { };
        #region 脚本生命周期
        void Awake()
        {
            OnAwake();

            InitWrapList();
        }

        void Start()
        {
            mTime = Time.time;

            OnStart();
        }

        /// <summary>
        /// OnUpdate runs on the frame that finishes the reset window, but not once a scroll has
        /// suppressed resetting.
        /// </summary>
        void Update()
        {
            if (mIgnorReset)
            {
                enabled = false;
                return;
            }

            ResetPosition();
            if (Time.time - mTime > 0.5f)
            {
                OnPositionResetOK();
                enabled = false;
            }

            OnUpdate();
        }
        #endregion

        #region 列表项管理
        protected void InitWrapList()
        {
            mWrapContent = GetComponentInChildren<UIResableWrapContent>();
            // Assumes a UIResableWrapContent exists among the children; if none does, this call
            // throws.
            mWrapContent.Init(this);
        }

        protected void ReloadData()
        {
            // Clears the suppression flag set by ScrollToIndex. The per-frame reset still only
            // happens while this component remains enabled.
            mIgnorReset = false;

            mWrapContent.ReloadData();
        }

        protected void ScrollToIndex(int index)
        {
            mIgnorReset = true;

            mWrapContent.ScrollToIndex(index);
        }

        protected void ResetPosition()
        {
            mWrapContent.ResetPosition();
        }

        protected void ResetPositionOK()
        {
            ResetPosition();

            OnPositionResetOK();
        }

        protected void ResetPositionDelay()
        {
            ResetPosition(0.3f);
        }

        /// <summary>
        /// Schedules ResetPositionOK by its name string, so renaming that method breaks the delayed
        /// call. A non-positive delay also resets right away, before the scheduled call.
        /// </summary>
        protected void ResetPosition(float delay)
        { 
            if(delay <= 0)
            {
                ResetPosition();
            }

            Invoke("ResetPositionOK", delay);
        }

        UIResableWrapContent mWrapContent;
        bool mIgnorReset = false;
        float mTime = 0f;
        #endregion

        #region 自定义接口
        protected virtual void OnAwake()
        {

        }

        protected virtual void OnStart()
        {

        }

        protected virtual void OnUpdate()
        {

        }

        protected virtual void OnPositionResetOK()
        {

        }
        #endregion

        #region IWrapList接口实现
        /// <summary>
        /// Treats each row GameObject as a group of cells. With CellNumber() = 3, realIndex = 2 and
        /// Count() = 8, the cells map to indices 6, 7 and 8. Indices 6 and 7 are filled and shown;
        /// index 8 is hidden. Inactive children are included, so hidden cells can be shown again.
        /// </summary>
        public void UpdateItem(GameObject go, int wrapIndex, int realIndex)
        {
            UIWrapItem[] items = go.GetComponentsInChildren<UIWrapItem>(true);
            if(items != null)
            {
                for (int i = 0, length = items.Length; i < length; i++)
                {
                    int index = realIndex * CellNumber() + i;
                    if (index < Count())
                    {
                        UpdateItem(items[i], index);
                        items[i].Visible = true;
                    }
                    else
                    {
                        items[i].Visible = false;
                    }
                }
            }
        }

        public virtual int CellNumber()
        {
            return 1;
        }

        /// <summary>
        /// Returns zero by default, so every cell stays hidden until a subclass overrides it.
        /// </summary>
        public virtual int Count()
        {
            return 0;
        }

        public virtual GameObject ItemPrefab()
        {
            return null;
        }

        public virtual int ItemWidth()
        {
            return 0;
        }

        public virtual int ItemHeight()
        {
            return 0;
        }

        public virtual void UpdateItem(UIWrapItem item, int index)
        {

        }

        public virtual void OnMove()
        {

        }

        public virtual void OnItemClick(object item)
        {

        }
        #endregion
        #region IWrapList

        public bool isAdapteContent()
        {
            return this.m_isAdapteContent;
        }
        #endregion
    }
}
