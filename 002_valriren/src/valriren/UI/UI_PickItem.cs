namespace valriren.UI
{
    using valriren.UI.Framework;

    /// <summary>
    /// Cell of a UI_PickList: the list hands it one entry of its data list through BindData each
    /// time the cell is reused for another row.
    /// </summary>
    public class UI_PickItem : UIWrapItem
    {
        protected UI_PickList mPickList;
        protected int mRealIndex;

        void Awake()
        {
            OnAwake();
        }

        void OnDestroy()
        {
            Terminate();
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void Terminate()
        {
        }

        /// <summary>
        /// Keeps the owning list and the row index; subclasses read their own data from data.
        /// </summary>
        public virtual void BindData(object data, UI_PickList pickList, int realIndex)
        {
            mPickList = pickList;
            mRealIndex = realIndex;
        }
    }
}
