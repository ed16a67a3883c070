/*
 * Show fills the UI from a unit before storing it in mBuilding and opening; CloseUI clears the
 * stored unit.
 */
using UnityEngine;

namespace valriren
{
	public class UI_DB_BuildingPopModal : UI_DB_PopModalBase
	{
		protected BaseUnit mBuilding;
		
		protected override void CloseUI()
		{
			base.CloseUI();
			
			mBuilding = null;
		}
		
		protected virtual void SetUIValues(BaseUnit b)
		{
			
		}
		
		public void Show(BaseUnit b)
		{
			SetUIValues(b);
			
			mBuilding = b;
			ShowUI();
		}
	}
}
