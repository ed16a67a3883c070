/*
 * Adds toggleable highlight selection to an NGUI UIButton. Subclasses must call Init to find the
 * button, hook its click and register for NotifyName4OtherButtonPressed; OnDestroy undoes both. A
 * click on a selected button deselects it. Otherwise the notice is broadcast so that other enabled
 * buttons on other GameObjects cancel their selection. This one then shows m_tk2dSprite or, if
 * there is none, swaps defaultColor for SelectedColor. OnSelected and OnDeselected are hooks for
 * subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 增加高亮显示
/// </summary>
public class UI_ButtonSelected : MonoBehaviour {
	public GameObject m_tk2dSprite;
	protected Color mNormalColor;
	public Color m_SelectedColor = new Color(0f, 0.81f, 0.98f, 1f);
	bool mSelected;
	
	protected UIButton mButton;
	
	public UIButton button
	{
		get
		{
			return mButton;
		}
	}
	
	void OnDestroy()
	{
		Terminate();
	}
	
	protected virtual void Terminate()
	{
		Notify.NotificationCenter.RemoveObserver(this, "NotifyName4OtherButtonPressed");
		if (mButton)
		{
			EventDelegate.Remove(mButton.onClick, HandleOnClick);
		}
	}
	
	protected void Init()
	{
		mButton = GetButtonComponent();
		if (mButton)
		{
			// Hover takes the normal colour, so hovering does not change the look.
			mButton.hover = mButton.defaultColor;
			EventDelegate.Add(mButton.onClick, HandleOnClick);
		}

		mSelected = false;
		if (m_tk2dSprite)
		{
			m_tk2dSprite.SetActive(false);
		}
		Notify.NotificationCenter.AddObserver(this, "NotifyName4OtherButtonPressed", "OnOtherButtonPressed");
	}
	
	protected virtual UIButton GetButtonComponent()
	{
		return gameObject.GetComponent<UIButton>();
	}
	
	protected virtual Color SelectedColor
	{
		get 
		{
			return m_SelectedColor;
		}
	}
	
	protected virtual bool CanBeSelected
	{
		get
		{
			return true;
		}
	}
	
	protected virtual bool IsSelected
	{
		get
		{
			return mSelected;
		}
	}
	
	public virtual void HandleOnClick()
	{
		// The team's unit selection is cleared on every click, even when this button cannot be
		// selected.
		valriren.PlayerManager.localPlayer.teamManager.ClearSelectUnit();
		
		if (!CanBeSelected)
		{
			return;
		}
		if (IsSelected)
		{
			CancelSelected();
			return;
		}
		
		// Posted before this button highlights, so listeners drop their own selection first. The
		// same-GameObject check in OnOtherButtonPressed keeps this button from cancelling itself.
		Notify.NotificationCenter.PostNotification(this, "NotifyName4OtherButtonPressed");
		
		if (mButton)
		{
			// Saved so that CancelSelectedState can restore it.
			mNormalColor = mButton.defaultColor;
			if(m_tk2dSprite)
			{
				m_tk2dSprite.SetActive(true);
			}
			else
			{
				mButton.defaultColor = SelectedColor;
			}
		}
		mSelected = true;
		OnSelected();
	}

	void OnOtherButtonPressed(Notify.Notification note)
	{
		if (!enabled)
		{
			return;
		}
		if (Notify.NotifyUtil.IsInSameGameObject(note.sender, this))
		{
			return;
		}
		CancelSelected();
	}
	
	public void CancelSelected()
	{
		CancelSelectedState();
		OnDeselected();
	}
	
	protected void CancelSelectedState()
	{
		// This early return makes repeated cancels harmless to the colours. OnDeselected in
		// CancelSelected still runs even then.
		if (!mSelected)
		{
			return;
		}
		if (mButton)
		{
			if(m_tk2dSprite)
			{
				m_tk2dSprite.SetActive(false);
			}
			else
			{
				mButton.defaultColor = mNormalColor;
				mButton.hover = mButton.defaultColor;
			}
		}
		mSelected = false;
	}
	
	protected virtual void OnSelected()
	{
	}
	
	protected virtual void OnDeselected()
	{
	}
	
	protected virtual void OnDoubleClick()
	{
	}
}//class UI_ButtonSelected
