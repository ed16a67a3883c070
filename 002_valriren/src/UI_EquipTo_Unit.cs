/*
 * Unit slot that shows the unit's texture, and greys out inactive slots instead of hiding them.
 */
using UnityEngine;
using valriren;

/// <summary>
/// u 已选单位
/// </summary>
public class UI_EquipTo_Unit : UI_EquipTo
{
    public UITexture m_PlatTexture;
    public UITexture m_UnitTexture;

    public override void SetValue(string o, UI_EquipManager m)
    {
        // Stores the value directly; the texture is loaded only when a manager is given, so a null
        // manager clears the image but still records the value.
        this.m_value = o;
        if (m)
        {
            var tex = UtilGO.LoadUnitTexture(o);
            m_UnitTexture.mainTexture = tex;
        }
        else
        {
            m_UnitTexture.mainTexture = null;
        }
    }

    /// <summary>
    /// u 已选单位
    /// </summary>
    public override void ActiveEquip(bool b)
    {
        if (b)
        {
            m_PlatTexture.color = Color.white;
            mSprite.color = Color.white;
            mCollider.enabled = true;
            mButton.enabled = true;
        }
        else
        {
            // Grey platform, black sprite, and collider and button off so the slot cannot be
            // clicked; the held item is dropped.
            m_PlatTexture.color = new Color( 0.7f, 0.7f, 0.7f, 1F);
            mSprite.color = Color.black;
            mCollider.enabled = false;
            mButton.enabled = false;
            m_from = null;
            this.SetValue(null, null);
        }
    }
}
