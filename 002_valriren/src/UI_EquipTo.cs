/*
 * One equipped slot, which is empty, holds the selectable it took (m_from), or is fixed by the
 * manager. A fixed slot shows its lock sprite, has its collider off and refuses both take-up and
 * take-down. Clicking a slot takes its item back down.
 */
using UnityEngine;

//技能面板 - 已选技能
public class UI_EquipTo : UI_Equip
{
    public UISprite m_spriteLock;
    public UISprite m_spriteBg;

    /// <summary>
    /// Null while the slot is empty or fixed.
    /// </summary>
    protected UI_EquipFrom m_from;

    public bool IsFixed { get; set; }


    void Awake()
    {
        this.IsFixed = false;
        base.Init();
    }

    void Reset()
    {
        this.IsFixed = false;
        m_from = null;
        this.SetValue(null, null);
        this.EnableCollider(true);
        if (m_spriteLock)
            m_spriteLock.gameObject.SetActive(false);
    }
    public void Reset(UI_EquipManager m)
    {
        this.Reset();
        // The manager is stored after the clear, since Reset passes a null manager.
        this.m_equipManager = m;
    }
    public virtual void ActiveEquip(bool b)
    {
        this.gameObject.SetActive(b);
    }
    public void SetFixEquip(string o, UI_EquipManager m)
    {
        this.IsFixed = true;
        this.SetValue(o, m);
        this.EnableCollider(false);
        if (m_spriteLock)
            m_spriteLock.gameObject.SetActive(true);
    }

    public virtual bool Takeup(UI_EquipFrom f, UI_EquipManager m)
    {
        // Only an empty, non-fixed slot accepts an item.
        if (this.m_from != null) { return false; }
        if (this.IsFixed) { return false; }

        this.m_from = f;
        this.SetValue(f.getValue(), m);
        // The selectable is told it has been taken only after the slot holds its value.
        this.m_from.TakeChange(true);
        return true;
    }
    public virtual bool Takedown(UI_EquipFrom f)
    {
        if (this.m_from == null) { return false; }
        if (this.IsFixed) { return false; }

        // Any other selectable is refused, so the manager keeps scanning.
        if (f != this.m_from) { return false; }

        this.Reset();
        f.TakeChange(false);
        return true;
    }

    public override void SetValue(string o, UI_EquipManager m)
    {
        base.SetValue(o, m);
    }

    public override void HandleOnClick()
    {
        // On an empty slot m_from is null and Takedown returns false at once.
        this.Takedown(m_from);
    }
}
