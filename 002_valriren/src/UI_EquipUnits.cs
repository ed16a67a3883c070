/*
 * Unit form of the equip manager. It reads the slot limit, the fixed units and the option units
 * from the level config, turning each non-None UnitIDEnum into its name string as the item value.
 * GetUnits parses the slot values back into enums, and the sprite name is the unit name unchanged.
 */
using valriren;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// u 单位管理 - 单位管理界面
/// </summary>
public class UI_EquipUnits : UI_EquipManager
{
    public List<UnitIDEnum> GetUnits()
    {
        // Walks every gathered slot in order; empty values and values that parse to None are
        // skipped.
        var units = new List<UnitIDEnum>();
        for (int i = 0; i < m_toEquips.Length; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            var v = m_toEquips[i].getValue();
            if (String.IsNullOrEmpty(v)) continue;
            var unit = v.ToEnum<UnitIDEnum>();
            if (unit != UnitIDEnum.None)
            {
                units.Add(unit);
            }
        }
        return units;
    }

    protected override int EquipsMax()
    {
        if (m_config)
        {
            return m_config.unitsMax;
        }
        return base.EquipsMax();
    }

    protected override string[] FixEquips()
    {
        if (m_config)
        {
            var fixItems = new List<string>();
            for (int i = 0; i < m_config.FixedUnits.Length; i++)
            {
                // None entries are skipped, so later units shift forward into earlier slots.
                if (m_config.FixedUnits[i] == UnitIDEnum.None)
                {
                    continue;
                }
                fixItems.Add(m_config.FixedUnits[i].ToString());
            }
            return fixItems.ToArray();
        }
        return base.FixEquips();
    }
    protected override string[] OptionEquips()
    {
        if (m_config)
        {
            var items = new List<string>();
            for (int i = 0; i < m_config.OptionUnits.Length; i++)
            {
                // Same None filtering as the fixed list.
                if (m_config.OptionUnits[i] == UnitIDEnum.None)
                {
                    continue;
                }
                items.Add(m_config.OptionUnits[i].ToString());
            }

            return items.ToArray();
        }
        return base.FixEquips();
    }

    public override string SpriteName(string s)
    {
        // The unit name is used unchanged as the sprite name.
        return s;
    }
}
