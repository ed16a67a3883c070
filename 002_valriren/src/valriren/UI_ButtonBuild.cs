/*
 * A UI_ButtonBuilding subclass that inherits its cost-label and icon colouring.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class UI_ButtonBuild : UI_ButtonBuilding {
		public UI_ButtonBuild()
		{
		}
		void OnClick()
		{
		}
	}//class UI_ButtonBuild
}
