/*
 * Row view for an item: write-only string properties copy the name, value and target into their
 * labels and the icon string into the sprite name.
 */
using UnityEngine;

namespace valriren {
	public class UI_AORitem : MonoBehaviour {

	  public UILabel m_ItemName;
	  public UILabel m_ItemValue;
      public UILabel m_ItemTarget;
      public UISprite m_ItemIcon;
	
	  public string itemName{ 
		  set{
		  	m_ItemName.text = value;
		  }
	  }
	
	  public string itemValue{
		  set{
		      m_ItemValue.text = value;
		  }
	  }

      public string itemTarget
      {
          set
          {
              m_ItemTarget.text = value;
          }
      }

      public string itemIcon
      {
          set
          {
              m_ItemIcon.spriteName = value;
          }
      }
	};
		
}
