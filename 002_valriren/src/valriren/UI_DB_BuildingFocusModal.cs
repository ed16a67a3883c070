/*
 * Building focus modal that, after the base pop-modal setup, writes the unit's level into a label
 * as "LVL" plus the number.
 */
using UnityEngine;

namespace valriren
{
	public class UI_DB_BuildingFocusModal : UI_DB_BuildingPopModal
	{
		//----------------------------------------------------
		//----------------------------------------------------
		public UILabel m_levelLabel;
		public UISprite m_iconSprite;
		
		protected override void SetUIValues(BaseUnit b)
		{
			base.SetUIValues(b);
			
			m_levelLabel.text = "LVL " + b.level;
		}
	}
}
