/*
 * Makes a label pulse in scale when a subscribed UnitInformation changes value or when Play is
 * called. Play stops any running tween and coroutine and restores the scale saved by the
 * interrupted run. It then starts a new scale-up, scale-back coroutine, but only for the SHAKE
 * type on an active object.
 */
using UnityEngine;
using System.Collections;
using valriren;

public class UI_LabelShake : MonoBehaviour
{
    public UI_LabelShakeType m_type;

    public Vector3 m_amount;
    public float m_time;

    UnitInformation m_unitInfo = null;
    UILabel m_label;
    private Transform mCacheLabTrans;
    private Coroutine mShake;
    /// <summary>
    /// Scale captured when a shake starts; it is restored if a new shake interrupts, so repeated
    /// changes do not compound the scale.
    /// </summary>
    private Vector3 mRestScale;

    void Start()
    {
        m_label = GetComponent<UILabel>();
        if (m_label)
        {
            mCacheLabTrans = m_label.transform;
        }
    }

    void OnDestroy()
    {
        if (m_unitInfo != null)
        {
            m_unitInfo.OnValueChanged -= OnValueChanged;
        }
    }

    public void SetUnitInfo(UnitInformation u)
    {
        m_unitInfo = u;
        if (m_unitInfo != null)
        {
            m_unitInfo.OnValueChanged += OnValueChanged;
        }
    }

    void OnValueChanged(int n)
    {
        Play();
    }

    public void Play()
    {
        // Stops tweens on this object so a new shake does not overlap an unfinished one.
        iTween.Stop(gameObject);
        if (mShake != null)
        {
            StopCoroutine(mShake);
            mShake = null;
            mCacheLabTrans.localScale = mRestScale;
        }

        // StartCoroutine cannot run on an object inactive in the hierarchy, so in that case no
        // shake starts.
        if (m_type == UI_LabelShakeType.SHAKE && gameObject.activeInHierarchy)
        {
            mShake = StartCoroutine(ShakeScale());
        }
    }

    protected IEnumerator ShakeScale()
    {
        Vector3 scale = mCacheLabTrans.localScale;
        mRestScale = scale;
        // Scales by m_amount over m_time, waits the same time, then tweens back to the scale saved
        // at the start.
        iTween.ScaleBy(m_label.gameObject, UI_iTween.HashX("amount", m_amount, "time", m_time));
        yield return new WaitForSeconds(m_time);
        iTween.ScaleTo(m_label.gameObject, UI_iTween.HashX("scale", scale, "time", m_time));
    }
}
