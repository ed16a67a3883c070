/*
 * Shows mission text on the UILabel cached in Start; UpdateContent calls made before Start, or on
 * an object without a UILabel, are ignored.
 */
using UnityEngine;

namespace valriren
{
	public class MissionLabel : MissionGUI 
	{
		UILabel label;
		void Start()
		{
			label = gameObject.GetComponent<UILabel>();
		}
		
		public override void UpdateContent (string s)
		{
			if( null == label )
				return;
			label.text = s;			
		}
	}
}
