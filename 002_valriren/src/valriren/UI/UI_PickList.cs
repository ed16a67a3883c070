/*
 * A wrap list backed by a list of objects. Count reports how many entries there are. UpdateItem
 * binds the entry at realIndex to a cell when the cell is a UI_PickItem. Clicks are ignored.
 */
namespace valriren.UI
{
    using valriren.UI.Framework;
    using System.Collections.Generic;
    using UnityEngine;

    public class UI_PickList : UIWrapList
    {
        protected List<object> mDataList;

        protected override void OnAwake()
        {
            base.OnAwake();
            // Created in OnAwake so subclasses can fill it after calling base.OnAwake.
            this.mDataList = new List<object>();
        }

        public override void OnItemClick(object item)
        {
        }

        public override int Count()
        {
            return this.mDataList.Count;
        }

        public override void UpdateItem(UIWrapItem item, int realIndex)
        {
            if (this.mDataList != null)
            {
                // Cells that are not UI_PickItem get null from the as cast and are left unbound.
                UI_PickItem item2 = item as UI_PickItem;
                if (item2)
                {
                    // realIndex must be below mDataList.Count, or the indexer throws.
                    item2.BindData(this.mDataList[realIndex], this, realIndex);
                }
            }
        }
    }
}
