/*
 * A building alert that fills its level label and icon from the inherited mUnit. Its static
 * routers choose which detail or upgrade dialog opens for a given building.
 */
using UnityEngine;
using valriren.GameServer;

namespace valriren.UI.Defense
{
    public class UI_DBAlertBuilding : UI_DBAlert
    {
		public UILabel m_levelLabel;
        public UISprite m_iconSprite;

        protected override void SetUIValues()
        {
            m_levelLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + mUnit.level;
            m_iconSprite.spriteName = UtilUI.BuildingIcon(mUnit.unitID);
        }
		
        /// <summary>
        /// The command center is checked first and always gets its own dialog. Other buildings are
        /// routed by DefenseType, and a type other than Atk, Res or Trap opens nothing.
        /// </summary>
        public static void ShowDetail(BaseUnit b)
        {
            if (b.unitID == UnitIDEnum.US_CommandCenter)
            {
                UI_DBAlertDetailCC.Show(b);
                return;
            }
            switch (b.DefenseType)
            {
                case DefenseBuildingType.Atk:
                    UI_DBAlertDetailAtk.Show(b); 
                    break;
                case DefenseBuildingType.Res:
                    UI_DBAlertDetailRes.Show(b); 
                    break;
                case DefenseBuildingType.Trap:
                    UI_DBAlertDetailTrap.Show(b); break;
            }
        }

        /// <summary>
        /// Same routing as ShowDetail, but to the upgrade-info dialogs.
        /// </summary>
        public static void ShowUpgrade(BaseUnit b)
        {
            if (b.unitID == UnitIDEnum.US_CommandCenter)
            {
                UI_DBAlertUpgradeInfoCC.Show(b);
                return;
            }
            switch (b.DefenseType)
            {
				case DefenseBuildingType.Atk:
					UI_DBAlertUpgradeInfoAtk.Show(b); 
					break;
                case DefenseBuildingType.Res:
                    UI_DBAlertUpgradeInfoRes.Show(b); 
                    break;
                case DefenseBuildingType.Trap:
                    UI_DBAlertUpgradeInfoTrap.Show(b); 
                    break;
            }
        }

		protected static string DisplayDesc(UnitIDEnum id)
		{
			// Prefixes the NGUI colour tag for white, so the description renders white whatever
			// the label's own colour.
			return "[FFFFFF]" + UtilLocalization.GetDisplayDesc(id);
		}
    }
}
