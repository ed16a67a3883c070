/*
 * The skill counterpart of the unit grid: it loads the skill option prefab into m_grid, runs base
 * setup, sets states and rewinds the scroll view. OptionEquips returns the PlayerSkills Items
 * captured in Awake when an instance exists.
 */
using UnityEngine;

namespace valriren
{
    public class UI_EquipGridSkill : UI_EquipSkills
    {
        public UIGrid m_grid;
        public UIScrollView m_scrollView;

        protected PlayerSkills mInfo;

        protected override void InitData()
        {
            AddItemsX(AssetsMgr.Load(SiegeConfig.UIPrefab_EarthSkillOptionItem) as GameObject, m_grid, s_item_prefix);

            base.InitData();

            // Passes the base option list, not the PlayerSkills override.
            InitState(base.OptionEquips(), FixEquips());
            m_scrollView.ResetPosition();
        }

        void Awake()
        {
            mInfo = PlayerSkills.Instance;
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

        public void Clear()
        {
            ClearGrid(m_grid);
        }
    }
}
