/*
 * Keeps an NGUI wrap list of children sorted by name. Start and RefreshContent sort and rewrap the
 * children, and Start also routes panel clip movement to OnMove. AddNewItem only creates and names
 * a child; RefreshContent places it.
 */
using UnityEngine;

public class UIAchivWrapContent : UIWrapContent
{
	protected override void Start ()
	{
		base.SortAlphabetically ();
		base.WrapContent ();
		if (mScroll != null)
		{
			mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		}
		mFirstTime = false;
	}
	
	public void RefreshContent()
	{
		base.SortAlphabetically ();
		base.WrapContent ();
		mScroll.ResetPosition();
	}
	
	public void RemoveAllItems()
	{
		NGUITools.DestroyChildren(transform);
		RefreshContent();
	}
	
	public GameObject AddNewItem(GameObject prefab,string name)
	{
		GameObject	child = NGUITools.AddChild (gameObject, prefab);
		child.SetActive (true);
		child.name = name;
		
		return child;
	}
}
