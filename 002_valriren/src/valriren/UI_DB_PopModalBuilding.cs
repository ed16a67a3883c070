/*
 * Modal panel variant that adds level label and icon fields.
 */
using UnityEngine;

namespace valriren
{
	public class UI_DB_PopModalBuilding : UI_DB_PopModalPanel
	{
		[Header("--------- UI_DB_PopModalBuilding ---------")]
		public UILabel m_levelLabel;
		public UISprite m_iconSprite;

	}
}
