/*
 * A selectable equipment slot with several visual states: Reset empties it and turns off its
 * collider, SetValue fills it with a localized name and a sprite, Lock shows the lock and disables
 * clicks, and Unknown greys it out. A click asks the manager for Takeup or TakeDown depending on
 * the up flag, which only TakeChange sets. TakeChange also shows the up marker, plays the colour
 * tween and notifies the manager. The scale, position and rotate fields and the look-at target are
 * read by the subclasses' Update methods.
 */
using UnityEngine;
using valriren;

public class UI_EquipFrom : UI_Equip
{
    public float m_scaleBaseValue = 1;

    public float m_scaleDiffValue = 20;

    public float m_scaleDiffValue2 = 20;

    public float m_positionDiffValue = 5000;

    public float m_positionBaseValue;

    public float m_rotateY;

    protected Vector3 mScale = Vector3.one;
   
    protected Quaternion mRotate = Quaternion.identity;

    protected Transform mLookAtTrans;
    private bool m_up;
    
    private Color m_emptyColor;

    private Color m_fillColor = new Color(1f,1f,1f,1f);

    public UISprite m_equipSprite;
    public UISprite m_baseSprite;

    public GameObject m_upSprite;
    public TweenColor m_tweenColor;
    public UILabel m_nameLabel;
    public UILabel m_descLabel;
    public UISprite m_lockSprite;
    public UISprite m_blankSprite;

    public Transform m_container;
    public Transform m_content;

    void Awake()
    {
        // Runs before Init and before Reset assigns a manager, so no change is reported here;
        // m_upSprite must already be assigned.
        TakeChange(false);

        // Captures the base sprite's Inspector colour as the empty colour that Reset and Unknown
        // restore.
        m_emptyColor = m_baseSprite.color;

        Init();
    }

    public void Unknown()
    {
        EnableCollider(false);
        m_baseSprite.color = m_emptyColor;
        m_equipSprite.color = Color.gray;
        if (mButton)
        {
            mButton.defaultColor = Color.white;
            mButton.disabledColor = Color.gray;
        }
    }
    public void Lock()
    {
        EnableCollider(false);
        m_lockSprite.enabled = true;
        if (m_tweenColor)
        {
            NGUITools.SetActive(m_tweenColor.gameObject, true);
            m_tweenColor.Play(true);
        }
    }



    public void Reset(UI_EquipManager m)
    {
        m_equipManager = m;
        m_upSprite.SetActive(false);
        m_baseSprite.color = m_emptyColor;
        m_equipSprite.enabled = false;
        // Uses the collider cached by Init, so Reset must come after Awake.
        mCollider.enabled = false;
        m_lockSprite.enabled = false;
        m_blankSprite.enabled = true;
        m_blankSprite.color = Color.gray;
    }


    public override void SetValue(string o, UI_EquipManager m)
    {
        m_baseSprite.color = this.m_fillColor;
        m_upSprite.SetActive(false);
        m_equipSprite.enabled = true;
        mCollider.enabled = true;
        m_blankSprite.enabled = false;

        m_nameLabel.text = UtilLocalization.GetDisplayName(o);
        // The base call stores the value and applies the manager's sprite once the labels are set.
        base.SetValue(o, m);
    }

    public override void HandleOnClick()
    {
        if (!m_up)
        {
            m_equipManager.Takeup(this);
        }
        else
        {
            m_equipManager.TakeDown(this);
        }
    }

    public void TakeChange(bool bUp)
    {
        if (bUp)
        {
            UniLog.Log("up");
        }
        m_up = bUp;
        m_upSprite.SetActive(bUp);

        if (m_tweenColor)
        {
            NGUITools.SetActive(m_tweenColor.gameObject, true);
            // Play(true) runs the tween forward and Play(false) runs it backward, so putting the
            // slot down reverses the up highlight.
            m_tweenColor.Play(bUp);
        }

        if (m_equipManager)
            m_equipManager.OnEquipChanged();
    }

    public void SetLookAtTarget(Transform t)
    {
        mLookAtTrans = t;
    }
}
