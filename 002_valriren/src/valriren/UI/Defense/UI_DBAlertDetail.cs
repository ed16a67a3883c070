/*
 * Read-only building detail alert that hides the alert's bottom area once started.
 */
using UnityEngine;

namespace valriren.UI.Defense
{
	public class UI_DBAlertDetail : UI_DBAlertBuilding
	{
		protected override void OnStart()
		{
			base.OnStart();
			mAlert.BottomVisible = false;
		}
	}
}
