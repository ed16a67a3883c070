/*
 * Wraps one casualty entry of the notification UI, showing a unit's icon, level and count.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class NotificationUnitUI
	{
	    private GameObject  m_go;
	    private UILabel     m_level;
	    private UILabel     m_count;
	    private UISprite    m_icon;

	    /// <summary>
	    /// Needs child objects named Level and Count with UILabels, and a UISprite on the root.
	    /// </summary>
	    public NotificationUnitUI(GameObject go)
	    {
	        m_go = go;
	        m_level = m_go.transform.FindChild("Level").GetComponent<UILabel>();
	        m_count = m_go.transform.FindChild("Count").GetComponent<UILabel>();
	        m_icon = m_go.GetComponent<UISprite>();
	    }

	    /// <summary>
	    /// The sprite name is the enum member's name; level 5 and count 3 display as Lv.5 and X3.
	    /// </summary>
	    public void Set(UnitIDEnum u, int level, int count)
	    {
	        m_icon.spriteName       = u.ToString();
	        m_level.text            = "Lv." + level;
	        m_count.text            = "X" + count;
	    }

	    public void SetActive(bool active)
	    {
	        m_go.SetActive(active);
	    }
	}
}
