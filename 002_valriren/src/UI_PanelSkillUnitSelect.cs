/*
 * Holds a unit grid and a skill grid for equipment selection. Clear and Reset are passed on to
 * whichever grid fields are assigned. UpdatePageUI switches the page sprites and bottom sprite
 * between a filled look and a faded look. The panel listens to UI_EquipManager's static
 * equip-change event from Awake until OnDestroy and sends it to SetButton.
 */
using valriren;
using System;
using UnityEngine;

public class UI_PanelSkillUnitSelect : MonoBehaviour
{
    public UI_EquipUnits m_equipUnits;
    public UI_EquipSkills m_equipSkills;
    public UISprite[] m_pageSprites;
    public UISprite m_buttomSprite;
    public UI_EquipGridUnit m_equipUnit;
    public UI_EquipGridSkill m_equipSkill;
    public UIScrollView m_scrollView;
    public UIDragScrollView m_drag;
    /// <summary>
    /// White at 0.15 alpha, used for the page sprites when UpdatePageUI(false) runs; m_fillColor is
    /// used for UpdatePageUI(true).
    /// </summary>
    private Color m_emptyColor = new Color(1f, 1f, 1f, 0.15f);
    private Color m_fillColor = new Color(0.4f, 0.46f, 0.95f, 0.67f);

    private void Awake()
    {
        // The event is static, so it would keep a reference to this component after destruction
        // unless OnDestroy removes it.
        UI_EquipManager.OnEquipChangeCallback += new Action(this.OnEquipChange);
    }

    public void Clear()
    {
        // Unity's boolean check skips grids that are unassigned or already destroyed.
        if (this.m_equipUnit)
        {
            this.m_equipUnit.Clear();
        }
        if (this.m_equipSkill)
        {
            this.m_equipSkill.Clear();
        }
    }

    public void GameStart()
    {
    }

    private void OnDestroy()
    {
        UI_EquipManager.OnEquipChangeCallback -= new Action(this.OnEquipChange);
    }

    private void OnEquipChange()
    {
        this.SetButton();
    }

    public void Reset()
    {
        if (this.m_equipUnit)
        {
            this.m_equipUnit.Reset();
        }
        if (this.m_equipSkill)
        {
            this.m_equipSkill.Reset();
        }
    }

    private void SetButton()
    {
    }

    private void Start()
    {
        this.SetButton();
    }

    /// <summary>
    /// When toShow is true, every page sprite gets m_fillColor and the bottom sprite gets alpha 1.
    /// When false, every page sprite gets m_emptyColor and the bottom sprite gets alpha 0.3.
    /// </summary>
    public void UpdatePageUI(bool toShow)
    {
        if (toShow)
        {
            int index = 0;
            int length = this.m_pageSprites.Length;
            while (index < length)
            {
                this.m_pageSprites[index].color = this.m_fillColor;
                index++;
            }
            this.m_buttomSprite.alpha = 1f;
        }
        else
        {
            int num2 = 0;
            int num3 = this.m_pageSprites.Length;
            while (num2 < num3)
            {
                this.m_pageSprites[num2].color = this.m_emptyColor;
                num2++;
            }
            this.m_buttomSprite.alpha = 0.3f;
        }
    }
}
