/*
 * A UI_ButtonBuilding subclass that adds a public mMaxSprite sprite reference.
 */
using UnityEngine;

namespace valriren
{
	public class UI_ButtonUpgrade : UI_ButtonBuilding {
		void Update()
		{
		}

		public UISprite mMaxSprite;

		void OnClick()
		{
		}
	}//class UI_ButtonUpgrade
}
