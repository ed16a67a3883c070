/*
 * Shakes this object's rotation for m_Time seconds whenever UI_EarthPoint reports a selected level
 * whose wrap carries a config. The static callback is subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class UI_LabelShakeAnimation : MonoBehaviour
{
    public Vector3 m_Amount = new Vector3(50f, 50f, 0f);
    public float m_Time = 0.5f;

    void Start()
    {
        valriren.UI_EarthPoint.OnSelectLevelCallback += OnLevelChange;
    }

    void OnDestroy()
    {
        valriren.UI_EarthPoint.OnSelectLevelCallback -= OnLevelChange;
    }

    void OnLevelChange(valriren.LevelConfigWrap cfg)
    {
        if (cfg != null && cfg.lvc != null)
        {
            Play();
        }
    }

    public void Play()
    {
        // Activates the object first, because Unity does not start coroutines on inactive objects.
        gameObject.SetActive(true);
        StartCoroutine(PlayAnimation());
    }

    IEnumerator PlayAnimation()
    {
        iTween.ShakeRotation(gameObject, UI_iTween.HashX("amount", m_Amount, "time", m_Time));
        yield return new WaitForSeconds(m_Time);
    }
}
