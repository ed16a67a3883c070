/*
 * Configures the equip-skill grid as a handbook. It fills the grid from the earth skill option
 * prefab, allows one equip, has no fixed equips, leaves the page UI untouched and maps skill names
 * to icon sprites through UtilUI.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SkillHandbook : UI_EquipGridSkill
    {
        protected override void InitData()
        {
            AddItemsX(AssetsMgr.Load(SiegeConfig.UIPrefab_EarthSkillOptionItem) as GameObject, m_grid, s_item_prefix);
            // Equip targets are looked up only when they are not already cached.
            if (m_toEquips == null)
                m_toEquips = m_to.GetComponentsInChildren<UI_EquipTo>();

            LoadFixEquips();
            LoadAvailableEquips();
        }

        protected override int EquipsMax() { return 1; }

        protected override string[] FixEquips() { return null; }

        protected override void UpdatePageUI(bool show)
        {
        }
        public override string SpriteName(string s)
        {
            return UtilUI.GetSkillIconSprite(s);
        }
    }
}
