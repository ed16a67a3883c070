/*
 * Base for an equipment slot built around a child UIButton. Init subscribes HandleOnClick to the
 * button's click list and caches the button's collider and sprite, and Terminate, called from
 * OnDestroy, unsubscribes it again. SetValue stores a value string and shows the sprite the
 * manager maps it to, or an empty sprite name when there is no manager. EnableCollider relies on
 * the collider that Init cached.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

public class UI_Equip : MonoBehaviour
{
    protected UIButton mButton;
    protected UI_EquipManager m_equipManager;
    protected string m_value;
    protected UISprite mSprite;
    protected BoxCollider mCollider;

    void OnDestroy()
    {
        Terminate();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected virtual void Init()
    {
        mButton = gameObject.GetComponentInChildren<UIButton>();
        if (mButton)
        {
            EventDelegate.Add(mButton.onClick, HandleOnClick);
        }
        mCollider = mButton.GetComponent<BoxCollider>();
        mSprite = mButton.GetComponent<UISprite>();
    }


    /// <summary>
    /// 反初始化
    /// </summary>
    protected virtual void Terminate()
    {
        if (mButton)
        {
            EventDelegate.Remove(mButton.onClick, HandleOnClick);
        }
    }

    /// <summary>
    /// 点击事件监听
    /// </summary>
    virtual public void HandleOnClick()
    {
    }

    /// <summary>
    /// value
    /// </summary>
    public string getValue()
    {
        return m_value;
    }

    virtual public void SetValue(string o, UI_EquipManager m)
    {
        m_value = o;

        if (m)
        {
            SetSprite(m.SpriteName(o));
        }
        else
        {
            SetSprite(string.Empty);
        }
    }

	protected void SetSprite(string sname)
	{
		if(mSprite)
		{
			mSprite.spriteName=sname;
			mSprite.enabled=true;
		}
		
        if (mButton)
        {
            mButton.normalSprite = sname;
            mButton.pressedSprite = sname;
            mButton.hoverSprite = sname;
            mButton.disabledSprite = sname;
            // An empty or null sprite name disables the UIButton component, so a slot without a
            // value gets no button behaviour.
            mButton.enabled = sname == null || sname == string.Empty ? false : true;
        }
    }

    protected void EnableCollider(bool bEnabled)
    {
        mCollider.enabled = bEnabled;
    }
}
