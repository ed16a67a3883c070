/*
 * Builds a grid of unit option items, fills the equip targets from m_to's children, and loads all
 * entries. Selection is limited to one item, with no fixed entries and sprite names used as given.
 */
using UnityEngine;

namespace valriren
{
public class UI_UnitHandbook : UI_EquipGridUnit
{
    public UISprite[] m_pageSprites;

    public override void Reset()
    {
        base.Reset();

        if (m_fromEquips != null && m_fromEquips.Length > 0)
        {
            // Clicking the first entry after a reset makes the view show an item straight away.
            m_fromEquips[0].HandleOnClick();
        }
    }

	protected override void InitData()
	{
        AddItemsX(AssetsMgr.Load(SiegeConfig.UIPrefab_EarthUnitOptionItem) as GameObject, m_grid, s_item_prefix);
 
        if (m_toEquips == null)
        {
            m_toEquips = m_to.GetComponentsInChildren<UI_EquipTo>();
 
        }

        LoadAll();
	}

	protected override int EquipsMax()
	{
		return 1;
	}

	protected override string[] FixEquips()
	{
		return null;
	}

    protected override void UpdatePageUI(bool show)
    {
    }

    public override string SpriteName(string s)
    {
        return s; 
    }
}
}
