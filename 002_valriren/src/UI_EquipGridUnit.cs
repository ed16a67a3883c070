/*
 * Fills m_grid with unit option items built from a loaded prefab, sets their states and rewinds
 * the scroll view; OptionEquips returns the PlayerUnits Items captured in Awake, or the base list
 * when there is no instance.
 */
using UnityEngine;

public class UI_EquipGridUnit : UI_EquipUnits
{
    public UIGrid m_grid;
    public UIScrollView m_scrollView;
    protected valriren.PlayerUnits mInfo;

    void Awake()
    {
        mInfo = valriren.PlayerUnits.Instance;
    }

    protected override string[] OptionEquips()
    {
        if (mInfo != null)
        {
            return mInfo.Items;
        }
        else
        {
            return base.OptionEquips();
        }
    }

    protected override void InitData()
    {
        AddItemsX(valriren.AssetsMgr.Load(valriren.SiegeConfig.UIPrefab_EarthUnitOptionItem) as GameObject, m_grid, s_item_prefix);

        base.InitData();

        // Passes the base option list directly, bypassing the PlayerUnits override above.
        InitState(base.OptionEquips(), FixEquips());
        m_scrollView.ResetPosition();
    }

    public void Clear()
    {
        ClearGrid(m_grid);
    }
}
