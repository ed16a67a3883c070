/*
 * Skill form of the equip manager. It reads the slot limit, the fixed skills and the option skills
 * from the level config, turning each non-None SkillIDEnum into its name string, which serves as
 * the item value. GetSkills parses the slot values back into enums. IconSprite maps a skill name
 * to a sprite name.
 */
using valriren;
using System;
using System.Collections.Generic;

/// <summary>
/// 技能管理 - 技能管理界面
/// </summary>
public class UI_EquipSkills : UI_EquipManager
{
    protected override int EquipsMax()
    {
        if (m_config)
        {
            return m_config.skillsMax;
        }
        return base.EquipsMax();
    }

    protected override string[] FixEquips()
    {
        if (m_config)
        {
            // None entries are skipped, so later skills shift forward: config [A, None, B] gives
            // fixed slots 0 and 1 holding A and B.
            var fixItems = new List<string>();
            for (int i = 0; i < m_config.FixedSkills.Length; i++)
            {
                if (m_config.FixedSkills[i] == SkillIDEnum.None)
                {
                    continue;
                }
                fixItems.Add(m_config.FixedSkills[i].ToString());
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
            // Same None filtering as the fixed list.
            for (int i = 0; i < m_config.OptionSkills.Length; i++)
            {
                if (m_config.OptionSkills[i] == SkillIDEnum.None)
                {
                    continue;
                }
                items.Add(m_config.OptionSkills[i].ToString());
            }
            return items.ToArray();
        }
        return base.FixEquips();
    }

    public override string SpriteName(string o)
    {
        return IconSprite(o);
    }

    /// <summary>
    /// Walks every gathered slot, hidden ones included, in slot order; empty values and values that
    /// parse to None are left out.
    /// </summary>
    public List<SkillIDEnum> GetSkills()
    {
        var skills = new List<SkillIDEnum>();
        for (int i = 0; i < m_toEquips.Length; i++)
        {
            if (m_toEquips[i] == null) { continue; }
            var v = m_toEquips[i].getValue();
            if (String.IsNullOrEmpty(v)) continue;
            var skill = v.ToEnum<SkillIDEnum>();
            if (skill != SkillIDEnum.None)
            {
                skills.Add(skill);
            }
        }
        return skills;
    }
    public static string IconSprite(string s)
    {
        // String.Replace swaps every occurrence of "Skill" for "icon"; names without it go to the
        // UtilUI lookup.
        if (s.Contains("Skill"))
        {
            return s.Replace("Skill", "icon");
        }
        return UtilUI.GetSkillIconSprite(s);
    }
}
