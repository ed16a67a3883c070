/*
 * Drives one floating tip label until it destroys itself. ShowInWorld sets up a tip that drifts
 * from a world position by an offset while it fades. Show sets up a stacked tip at y = -80 that
 * fades without moving. Before subscribing, each Show invokes the static OnShowNewCallback, which
 * pushes every earlier live stacked tip up by its offset; OnDestroy unsubscribes. Update fades the
 * label to alpha zero and destroys the object once the stay time has passed.
 */
using UnityEngine;

public class UI_LabelTip : MonoBehaviour
{
    private UILabel m_label;
    private Color m_color;

    private float m_begin;
    private Vector3 m_from;
    private Vector3 m_to;
    private Color m_toColor;
    private Transform mCacheTrans;

    private bool mAutoMove;
    private float m_stayTime = 3f;

    private Vector3 m_offset = new Vector3(0, 30, 0);

    public static System.Action OnShowNewCallback;
    /// <summary>
    /// Empty handler seeded in the static constructor, so OnShowNewCallback is never null when Show
    /// invokes it before any tip has subscribed.
    /// </summary>
    private static System.Action ach;

    static UI_LabelTip()
    {
        if (ach == null)
        {
            ach = delegate()
            {
                return;
            };
        }

        OnShowNewCallback = ach;
    }

    public void ShowInWorld(string text, Vector3 from, Vector3 offset, float time, Color color,
        int fontSize = 32)
    {
        mCacheTrans = transform;
        mAutoMove = true;

        m_label = GetComponent<UILabel>();
        if (m_label == null)
        {
            ToDestroy();
        }
        else
        {
            m_label.alignment = NGUIText.Alignment.Center;
        }

        m_from = from;
        m_offset = offset;
        m_begin = Time.time;
        m_stayTime = time;

        m_label.fontSize = fontSize;
        m_label.color = color;
        m_label.text = text;
        m_color = color;
        m_toColor = color;
        m_toColor.a = 0f;

        m_label.enabled = true;
    }

    public void Show(string text, Color color)
    {
        m_label = GetComponent<UILabel>();

        if (m_label == null)
        {
            ToDestroy();
        }

        m_from.y = -80;
        mCacheTrans.localPosition = m_from;
        OnShowNewCallback();

        m_begin = Time.time;
        m_label.color = color;
        m_label.text = text;
        m_color = color;
        m_toColor = color;
        m_toColor.a = 0;

        m_label.enabled = true;

        OnShowNewCallback += OnShowNew;
    }

    void OnShowNew()
    {
        mCacheTrans.localPosition += m_offset;
    }

    void ToDestroy()
    {
        Destroy(gameObject);
    }

#region MonoBehaviour implementations

    void Awake()
    {
        mCacheTrans = transform;
    }

    void Start()
    {
        if (!mAutoMove)
        {
            m_from = mCacheTrans.localPosition;
        }
        else
        {
            mCacheTrans.position = m_from;
            // m_from arrives as a world position; it is applied as one and read back in local
            // space, so the lerp in Update runs in local coordinates.
            m_from = mCacheTrans.localPosition;
            m_to = m_from + m_offset;
        }
    }

    void Update()
    {
        if (m_stayTime < Time.time - m_begin)
        {
            ToDestroy();
            return;
        }

        // Fraction of the stay time elapsed. For example, 0.75 s into a 1.5 s tip gives t = 0.5,
        // which is half way along the offset and half alpha.
        float t = (Time.time - m_begin) / m_stayTime;
        if (mAutoMove)
        {
            mCacheTrans.localPosition = Vector3.Lerp(m_from, m_to, t);
        }
        m_label.color = Color.Lerp(m_color, m_toColor, t);
    }

    void OnDestroy()
    {
        OnShowNewCallback -= OnShowNew;
    }

#endregion
}
