/*
 * Adapts sandbox item data to UIWrapList. At start, the base list fetches the controller and its
 * data, builds its items through InitListData, then reloads. The wrap list asks Count, ItemPrefab
 * and the item sizes, and calls UpdateItem for each visible slot. UpdateItem binds the item at
 * that index to a reused UI_SandBoxButtonItem, and a click on the button runs that item's
 * ItemAction. UI_SandBoxMenuList provides the battle, switch-player and clear actions.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren;
using valriren.UI.Framework;

//wrapitem, 绑定单个对象的符合sandbox的item
public class UI_SandBoxButtonItem : UIWrapItem
{
    public SandBoxBaseItemData m_itemData;
    public UISprite m_itemSprite;
    public UILabel m_itemLabel;

    /// <summary>
    /// Stores the item and redraws at once, because wrap items are reused for different indices as
    /// the list scrolls.
    /// </summary>
    public void BindData(SandBoxBaseItemData data, int index, UIWrapList list)
    {
        m_itemData = data;

        UpdateUI();
    }

    public void OnButtonClick()
    {
        if (m_itemData != null)
        {
            m_itemData.ItemAction();
        }
    }

    protected void UpdateUI()
    {
        // If any reference is missing the label and sprite keep their previous values.
        if (m_itemLabel == null
            || m_itemSprite == null
            || m_itemData == null)
        {
            return;
        }

        m_itemLabel.text = m_itemData.buttonName;
        m_itemSprite.spriteName = m_itemData.iconName;
    }
}

namespace valriren
{
    //只滑事件的抽象类，绑定N个item,来滚动
    public abstract class UI_SandBoxBaseList : UIWrapList
    {
        public GameObject itemPrefab;
        protected SandBoxData data;
        protected SandBoxController sandBoxController;
        protected abstract List<SandBoxBaseItemData> dataList { get; }

        public int itemWidth = 160;
        public int itemHeight = 200;

        /// <summary>
        /// The order matters: the controller and data must be set before InitListData uses them,
        /// and the list data must exist before RefreshList reads Count.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            sandBoxController = LevelSingleton<SandBoxController>.Instance;
            data = sandBoxController.data;
            InitListData();
            RefreshList();
        }

        protected virtual void InitListData()
        {
        }

        public override void UpdateItem(UIWrapItem item, int index)
        {
            // Skips binding when the active list is empty or null; otherwise index is expected to
            // be below Count.
            if (Count() == 0)
            {
                return;
            }

            UI_SandBoxButtonItem buttonItem = item as UI_SandBoxButtonItem;
            // The as-cast yields null for other item types, which are left untouched.
            if (buttonItem)
            {
                buttonItem.BindData(dataList[index], index, this);
            }
        }

        /// <summary>
        /// Reloads the items for the current dataList, then scrolls back to the start.
        /// </summary>
        protected void RefreshList()
        {
            ReloadData();
            ResetPosition();
        }

        public override int Count()
        {
            return dataList == null ? 0 : dataList.Count;
        }

        public override GameObject ItemPrefab()
        {
            return itemPrefab;
        }

        public override int ItemWidth()
        {
            return itemWidth;
        }

        public override int ItemHeight()
        {
            return itemHeight;
        }

        public override void OnMove()
        {
            OnListMoved.Invoke();
        }
    }

    public class UI_SandBoxMenuList : UI_SandBoxBaseList
    {
        protected List<SandBoxBaseItemData> m_menuDataList;
        protected override List<SandBoxBaseItemData> dataList
        {
            get { return m_menuDataList; }
        }

        /// <summary>
        /// Without a controller, the menu list stays null and shows no buttons.
        /// </summary>
        protected override void InitListData()
        {
            if (sandBoxController == null)
            {
                return;
            }

            m_menuDataList = new List<SandBoxBaseItemData>();
            m_menuDataList.Add(new SandBoxMenuItemData("战斗", "btn_battle", sandBoxController.BattleCommand));
            m_menuDataList.Add(new SandBoxMenuItemData("变更玩家", "btnbuild", sandBoxController.SwitchPlayer));
            m_menuDataList.Add(new SandBoxMenuItemData("清除", "btn_battlelog", sandBoxController.ClearAllUnits));
        }
    }
}
