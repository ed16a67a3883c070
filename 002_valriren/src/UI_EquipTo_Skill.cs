/*
 * Skill slot that also shows how many of that skill are held, read from SiegePrefs by skill name,
 * or blank when empty. A disabled slot shows the unused sprite and is cleared but stays active.
 */
using UnityEngine;
using valriren;

/// <summary>
/// Equip面板 - 技能管理 - 已选技能
/// </summary>
public class UI_EquipTo_Skill : UI_EquipTo
{
    public UISprite m_unuseSprite;
    public UILabel m_numberLabel;
    

    public override void ActiveEquip(bool b)
    {
        if (b)
        {
            m_unuseSprite.enabled = false;
            m_numberLabel.enabled = true;
            m_numberLabel.text = string.Empty;
        }
        else
        {
            m_unuseSprite.enabled = true;
            // The held item is dropped without calling TakeChange on it.
            m_from = null;
            this.SetValue(null, null);
            m_numberLabel.enabled = true;
        }
    }

    public override void SetValue(string o, UI_EquipManager m)
    {
        base.SetValue(o, m);
        if (string.IsNullOrEmpty(o))
            m_numberLabel.text = string.Empty;
        else
            m_numberLabel.text = SiegePrefs.GetSkillAmount(o).ToString();
    }
}
