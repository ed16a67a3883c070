/*
 * Multi-column recycled list built on NGUI's wrap content. Each wrapped child is a row holding
 * CellNumber item instances laid out along the cross axis. Init reads item sizes and the panel
 * clip through the IWrapList handler to size the pool of rows, centers the row, and subscribes to
 * item initialization. ReloadData then computes the row count, builds or trims rows, sets the
 * index limits and the optional sizing widget, and repositions the rows. As rows wrap during
 * scrolling, HandleOnInitializeItem passes the row index to the handler, but only for rows that
 * hold data.
 */
using UnityEngine;

namespace valriren.UI.Framework
{
    /// <summary>
    /// 多列循环列表
    /// </summary>
    public class UIResableWrapContent : UIWrapContent
    {
        #region private vars
        /// <summary>
        /// Supplies item sizes, the prefab, item and per-row cell counts, and per-row updates.
        /// </summary>
        IWrapList mHandler;

        /// <summary>
        /// 可见的最大项目数
        /// </summary>
        private int mVisibleMax;
        private int mRowCount;

        private Vector3 mCellOffset;
        #endregion

        private UIWidget mWidget;
        #region custom function
        public void Init(IWrapList handler)
        {
            mHandler = handler;

            CacheScrollView();
            mPanel.ResetAndUpdateAnchors();
            Vector4 clip = mPanel.baseClipRegion;
            //横向滚动
            if (mScroll.movement == UIScrollView.Movement.Horizontal)
            {
                itemSize = mHandler.ItemWidth();
                // Horizontal scrolling: the cells of a row stack downward by the item height. In
                // the vertical case they step right by the item width.
                mCellOffset = new Vector3(0, -mHandler.ItemHeight(), 0);
                // Visible rows are the clip size over the item size, rounded up, plus 2 spare rows
                // for wrapping. For example, a 500 clip with 120 items gives ceil(4.17) = 5, plus
                // 2 = 7.
                mVisibleMax = Mathf.CeilToInt(clip.z / itemSize) + 2;
            }
            else
            {
                itemSize = mHandler.ItemHeight();
                mCellOffset = new Vector3(mHandler.ItemWidth(), 0, 0);
                mVisibleMax = Mathf.CeilToInt(clip.w / itemSize) + 2;
            }

            // Shifts the row back by half its cells' span so the cells are centered. For example,
            // 3 cells of height 100 in a horizontal list give a row position of (0,100,0), which
            // puts the cells at 100, 0 and -100.
            transform.localPosition = -mCellOffset * ((mHandler.CellNumber() - 1) / 2.0f);

            // The handler is removed again in OnDestroy.
            onInitializeItem += HandleOnInitializeItem;
            InitScrollContentBounds();
        }

        private void InitScrollContentBounds()
        {
            if (mScroll.movement == UIScrollView.Movement.Horizontal)
            {
                if (mScroll.horizontalScrollBar)
                {
                    // The widget starts half an item before the first row, at that row's leading
                    // edge.
                    CreateWidget(UIWidget.Pivot.Left, new Vector3(-itemSize * 0.5f, 0, 0));
                }
            }
            else
            {
                if (mScroll.verticalScrollBar)
                {
                    CreateWidget(UIWidget.Pivot.Top, new Vector3(0, itemSize * 0.5f, 0));
                }
            }
        }
        
        private void CreateWidget(UIWidget.Pivot _pivot, Vector3 offset)
        {
            //创建宽度（高度）对象
            if (mHandler.isAdapteContent())
            {
                if (!mWidget)
                {
                    GameObject go = new GameObject();
                    go.name = "contentWidget";
                    go.transform.parent = mScroll.transform;
                    go.transform.localScale = Vector3.one;
                    go.layer = mScroll.gameObject.layer;
                    mWidget = NGUITools.AddMissingComponent<UIWidget>(go);
                }
                mWidget.pivot = _pivot;
                mWidget.transform.localPosition = offset;
            }
        }

        /// <summary>
        /// 调整Item列表
        /// </summary>
        /// <param name="rowCount"></param>
        private void ResetVisibleItems(int rowCount)
        {
            // The pool is capped at the visible maximum. For example, 20 data rows with a maximum
            // of 7 gives 7 row objects.
            int row = Mathf.Min(mVisibleMax, rowCount);
            if (mChildren.Count < row)
            {
                //添加项目到滚动视图
                for (int i = mChildren.Count; i < row; i++)
                {
                    GameObject item = NGUITools.AddChild(gameObject);
                    item.name = string.Format("cell{0}", i);

                    for (int j = 0, cnt = mHandler.CellNumber(); j < cnt; ++j)
                    {
                        GameObject o = NGUITools.AddChild(item, mHandler.ItemPrefab());
                        o.name = string.Format("item{0}", i * mHandler.CellNumber() + j);
                        o.transform.localPosition = mCellOffset * j;
                    }
                }
            }

            //如果“行数有”滚动视图行数的人物，清除未使用的项目
            if (mChildren.Count > rowCount)
            {
                // Trims rows beyond the data row count, starting from the last. They are
                // deactivated because Destroy is deferred, and SortAlphabetically rebuilds
                // mChildren from active children only.
                for (int i = mChildren.Count - 1; i >= rowCount; i--)
                {
                    GameObject go = mChildren[i].gameObject;
                    go.SetActive(false);
                    Destroy(go);
                }
            }
        }

        /// <summary>
        /// 重载Item列表
        /// </summary>
        public void ReloadData()
        {
            // Rows are items over cells per row, rounded up. For example, 10 items at 3 per row
            // gives ceil(3.33) = 4 rows.
            mRowCount = Mathf.CeilToInt((float)mHandler.Count() / mHandler.CellNumber());
            ResetVisibleItems(mRowCount);
            if (mScroll.movement == UIScrollView.Movement.Horizontal)
            {
                minIndex = 0;
                // Horizontal rows run from index 0 to rowCount - 1.
                maxIndex = Mathf.Max(1, mRowCount - 1);
                if (mWidget)
                {
                    // The widget spans every data row, so the scroll bounds cover the whole list
                    // and not just the pooled rows.
                    mWidget.width = mRowCount * itemSize;
                }
            }
            else
            {
                // Vertical rows use non-positive indices. For example, 4 rows give -3 to 0, and
                // HandleOnInitializeItem turns them back into positive rows.
                minIndex = Mathf.Min(-1, -mRowCount + 1);
                maxIndex = 0;
                if (mWidget)
                {
                    mWidget.height = mRowCount * itemSize;
                }
            }

            SortAlphabetically();
            WrapContent();
            mScroll.ResetPosition();
        }
        /// <summary>
        /// Rebuilds the child list from active children only, ordered by name, so rows just
        /// deactivated for destruction are left out.
        /// </summary>
        public override void SortAlphabetically()
        {
            if (!CacheScrollView()) return;

            mChildren.Clear();
            for (int i = 0; i < mTrans.childCount; ++i)
            {
                Transform t = mTrans.GetChild(i);
                if (t.gameObject.activeSelf)
                    mChildren.Add(t);
            }
            mChildren.Sort(UIGrid.SortByName);
            ResetChildPositions();
        }

        override protected void OnMove(UIPanel panel)
        {
            base.OnMove(panel);
            // The handler is null until Init has run.
            if (mHandler != null)
                mHandler.OnMove();
        }
        #endregion

        #region public props

        /// <summary>
        /// 获取
        /// </summary>
        public int ItemCount
        {
            get { return mChildren.Count; }
        }
        /// <summary>
        /// 更新列表位置
        /// </summary>
        public void ResetPosition()
        {
            mScroll.ResetPosition();
        }

        public void ScrollToIndex(int index)
        {
            if (mScroll.movement == UIScrollView.Movement.Horizontal)
            {
                // The drag amount is the index's share of all rows. For example, index 5 of 20
                // rows scrolls to 0.25.
                mScroll.SetDragAmount(index / ((float)mRowCount), 0, mScroll.horizontalScrollBar != null);
            }
            else
            {
                mScroll.SetDragAmount(0, index / ((float)mRowCount), mScroll.verticalScrollBar != null);
            }
        }
        #endregion

        public void OnDestroy()
        {
            onInitializeItem -= HandleOnInitializeItem;
        }

        void HandleOnInitializeItem (GameObject go, int wrapIndex, int realIndex)
        {
            if (mScroll.movement == UIScrollView.Movement.Horizontal)
            {
                // Horizontal: rows wrapped outside 0 to rowCount - 1 hold no data and are not
                // updated.
                if (realIndex < 0 || realIndex >= mRowCount) return;
                mHandler.UpdateItem(go, wrapIndex, realIndex);
            }
            else
            {
                // Vertical: valid indices run from 0 down to -(rowCount - 1), and the handler gets
                // the absolute value. For example, realIndex -2 becomes row 2.
                if (realIndex > 0 || realIndex <= -mRowCount) return;
                mHandler.UpdateItem(go, wrapIndex, Mathf.Abs(realIndex));
            }
        }
    }
}
