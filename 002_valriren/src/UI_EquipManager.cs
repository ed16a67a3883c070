/*
 * Base behaviour for a pick-and-equip panel, with a "from" area of selectable items and a "to"
 * area of equipped slots. Reset takes the level config from the level selector. It then gathers
 * the slot components once and loads in a fixed order: activate and clear slots up to the subclass
 * limit, put fixed items into the leading slots, then reset the selectable items and give them the
 * subclass's option list. Takeup and TakeDown walk the active slots and stop at the first one that
 * accepts the change. The virtual hooks return empty defaults (a -1 limit and null lists) until a
 * subclass overrides them.
 */
using valriren;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 单位技能管理 - 基类
/// </summary>
public class UI_EquipManager : MonoBehaviour
{
    protected const string s_item_prefix = "item";//小部件名字前缀
    protected const int ITEM_SIZE_MAX = 6;//小部件显示个数

    /// <summary>
    /// Static, so it is shared by every manager instance; it starts as an empty delegate so
    /// invoking it with no subscribers is valid.
    /// </summary>
    public static Action OnEquipChangeCallback = delegate { };

    public GameObject m_from; //选区
    public GameObject m_to;//已选区

    /// <summary>
    /// Set only when the level selector instance exists; subclasses read it for limits and item
    /// lists, and fall back to the base defaults while it is null.
    /// </summary>
    protected LevelConfig m_config;
    protected UI_EquipFrom[] m_fromEquips;
    protected UI_EquipTo[] m_toEquips;

    /// <summary>
    /// Recomputed by AddItems and AddItemsX: true when the option list is non-empty.
    /// </summary>
    public bool HasItems;
    public UI_PanelSkillUnitSelect m_panel;

    public Transform m_lookatTrans;

    public void OnEquipChanged()
    {
        OnEquipChangeCallback.Invoke();
    }
    public virtual void Reset()
    {
        // With no selector instance the previous config is kept, not cleared.
        if (UI_SelectLevel.instance)
        {
            m_config = UI_SelectLevel.instance.levelConfig;
        }
        this.InitData();
    }
    protected virtual void InitData()
    {
        // The slot array is cached on first use; later resets reuse it, so slots added under m_to
        // afterwards are not picked up.
        if (this.m_toEquips == null)
        {
            this.m_toEquips = m_to.GetComponentsInChildren<UI_EquipTo>();
        }
        this.LoadAll();
        OnEquipChangeCallback();
    }

    /// <summary>
    /// With the default -1 no slot index is below the limit, so InitToEquips deactivates every slot
    /// and Takeup/TakeDown loop zero times.
    /// </summary>
    protected virtual int EquipsMax()
    {
        return -1;
    }

    protected virtual string[] FixEquips()
    {
        return null;
    }
    protected virtual string[] OptionEquips()
    {
        return null;
    }

    public virtual string SpriteName(string o)
    {
        return string.Empty;
    }

    public bool IsEmpty
    {
        // True when the slots were never gathered or every non-null slot holds a null or empty
        // value; fixed items count as values.
        get
        {
            if (m_toEquips == null)
            {
                return true;
            }
            foreach (var to in m_toEquips)
            {
                if (to != null && !String.IsNullOrEmpty(to.getValue()))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void LoadAll()
    {
        // Order matters: slot reset clears any earlier fixed flag, so fixed items must be written
        // after it.
        this.InitToEquips();
        this.LoadFixEquips();
        this.LoadAvailableEquips();
    }
    protected void LoadFixEquips()
    {
        var fixItems = this.FixEquips();
        if (fixItems == null || fixItems.Length <= 0) return;

        // Fixed items map by index onto the first slots; items beyond the slot count are dropped.
        // E.g. 3 fixed items and 5 slots fill slots 0 to 2.
        var len = Mathf.Min(fixItems.Length, m_toEquips.Length);
        for (var i = 0; i < len; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            m_toEquips[i].SetFixEquip(fixItems[i], this);
        }
    }
    protected void LoadAvailableEquips()
    {
        // Nothing is loaded until AddItems or AddItemsX has built the selectable array.
        if (m_fromEquips == null) { return; }
        foreach (UI_EquipFrom from in m_fromEquips)
        {
            if (from == null) { continue; }
            from.Reset(this);
        }

        // Option i goes to selectable i; selectables past the option list keep their reset state.
        var items = this.OptionEquips();
        if (items == null || items.Length <= 0) { return; }
        var len = items.Length;
        for (var i = 0; i < len; i++)
        {
            if (m_fromEquips[i] == null) { continue; }
            m_fromEquips[i].SetValue(items[i], this);
        }
    }
    void InitToEquips()
    {
        // E.g. limit 4 with 6 slots: slots 0 to 3 are shown and reset, and slots 4 and 5 are
        // hidden.
        var eMax = this.EquipsMax();
        var len = m_toEquips.Length;
        for (var i = 0; i < len; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            if (i < eMax)
            {
                m_toEquips[i].ActiveEquip(true);
                m_toEquips[i].Reset(this);
            }
            else
            {
                m_toEquips[i].ActiveEquip(false);
            }
        }
    }

    public bool Takeup(UI_EquipFrom f)
    {
        // Only the first EquipsMax slots are scanned in order, so an item lands in the lowest
        // empty non-fixed slot; false means all are taken.
        var len = EquipsMax();
        for (var i = 0; i < len; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            if (this.m_toEquips[i].Takeup(f, this))
            {
                return true;
            }
        }
        return false;
    }
    public bool TakeDown(UI_EquipFrom f)
    {
        // Stops at the slot that holds this selectable; false when none does.
        var len = EquipsMax();
        for (var i = 0; i < len; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            if (this.m_toEquips[i].Takedown(f))
            {
                return true;
            }
        }
        return false;
    }

    protected void InitState(string[] optItems, string[] fixItems)
    {
        var opts = new List<string>(); if (optItems != null) opts.AddRange(optItems);
        var fixs = new List<string>(); if (fixItems != null) fixs.AddRange(fixItems);
        // Fixed is checked before option, so a value in both lists is locked; option values keep
        // their state; anything else is marked unknown.
        foreach (var f in m_fromEquips)
        {
            if (fixs.Contains(f.getValue()))
            {
                f.Lock();
            }
            else if (opts.Contains(f.getValue()))
            {
                continue;
            }
            else
            {
                f.Unknown();
            }
        }
    }

    protected void AddItems(GameObject prefab, UIGrid grid, string prefix, bool bReverse = false, bool bClearGrid = false)
    {
        if (bClearGrid)
        {
            ClearGrid(grid);
        }

        // Cleared first so the array never mixes old and new instances.
        m_fromEquips = null;
        var items = OptionEquips();
        HasItems = items != null && items.Length > 0;

        var fromes = new List<UI_EquipFrom>();
        // Fewer instances than options are made, because each instance may hold several
        // selectables that GetComponentsInChildren collects.
        var itemNumber = OptionSize(items.Length);
        var newInstances = new List<GameObject>();
        for (int i = 0; i < itemNumber; i++)
        {
            var go = NGUITools.AddChild(grid.gameObject, prefab);
            go.name = prefix + i;
            newInstances.Add(go);
        }
        // Reverse changes only the order of adding to the grid and collecting selectables; names
        // still follow creation order.
        if (bReverse)
        {
            for (int i = newInstances.Count - 1; i >= 0; i--)
            {
                grid.AddChild(newInstances[i].transform);
                var arr = newInstances[i].GetComponentsInChildren<UI_EquipFrom>();
                fromes.AddRange(arr);
            }
        }
        else
        {
            for (int i = 0; i < newInstances.Count; i++)
            {
                grid.AddChild(newInstances[i].transform);
                var arr = newInstances[i].GetComponentsInChildren<UI_EquipFrom>();
                fromes.AddRange(arr);
            }
        }
        grid.repositionNow = true;

        m_fromEquips = fromes.ToArray();
        fromes.Clear();
        fromes = null;

        // Paging UI is shown once the grid holds at least ITEM_SIZE_MAX (6) children.
        UpdatePageUI(grid.GetChildList().Count >= ITEM_SIZE_MAX);
    }

    protected virtual int OptionSize(int number)
    {
        // Half the option count rounded up, with at least 3. E.g. 7 options give ceil(3.5) = 4; 2
        // options give 3.
        var arrLen = Mathf.CeilToInt(number / 2F);
        arrLen = Mathf.Max(arrLen, 3);
        return arrLen;
    }

    protected virtual void UpdatePageUI(bool show)
    {
        return;
    }

    protected void ClearGrid(UIGrid grid)
    {
        var items = grid.GetChildList();
        var cnt = items.Count;
        for (var i = 0; i < cnt; i++)
        {
            var item = items[i];
            if (item && item.gameObject)
            {
                // Destroy is deferred to the end of the frame, so deactivating hides the item at
                // once and keeps it out of the reposition below.
                item.gameObject.SetActive(false);
                GameObject.Destroy(item.gameObject);
            }
        }
        grid.Reposition();
    }


    protected void AddItemsX(GameObject prefab, UIGrid grid, string prefix)
    {
        // Unlike AddItems, this always clears the grid, makes one instance per option, takes each
        // instance's own selectable rather than its children, and gives it the look-at target.
        ClearGrid(grid);

        m_fromEquips = null;
        var items = OptionEquips();
        HasItems = items != null && items.Length > 0;

        var fromes = new List<UI_EquipFrom>();
        var itemNumber = items.Length;
        var newInstances = new List<GameObject>();
        for (int i = 0; i < itemNumber; i++)
        {
            var go = NGUITools.AddChild(grid.gameObject, prefab);
            go.name = prefix + i;
            newInstances.Add(go);
        }
        for (int i = 0; i < newInstances.Count; i++)
        {
            grid.AddChild(newInstances[i].transform);
            var ef = newInstances[i].GetComponent<UI_EquipFrom>();
            ef.SetLookAtTarget(m_lookatTrans);
            fromes.Add(ef);
        }

        m_fromEquips = fromes.ToArray();
        fromes.Clear();
        fromes = null;

        UpdatePageUI(grid.GetChildList().Count >= ITEM_SIZE_MAX);
    }
}
