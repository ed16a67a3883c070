/*
 * Provides debug panel actions: unlocking all levels, wiping level progress together with stored
 * user data, and switching difficulty between normal and easy. Each action closes the parent
 * settings panel found at Awake. The difficulty switch waits one second first, during which the
 * updated label is shown.
 */
using UnityEngine;
using System.Collections;
using ZenneRex.DataManager;

namespace valriren
{
public class DebugController : MonoBehaviour {
    public UILabel m_difficultyLabel;
    StartSettingMgr mSetManager;
    /// <summary>
    /// Clears the data held in memory, then deletes the local files behind it.
    /// </summary>
    private void ClearUserData()
    {
        DataManager.Clear();
        //clear history data
        DataManager.DeleteAllLocalFile();
        UniLog.Log("Clear user data");
    }

    public void AllLevelActive()
    {
        valriren.LevelManager.Instance.ProgressInfo.AllLevelActive();
        UniLog.Log("AllLevelActive");
        if (mSetManager)
        {
            mSetManager.OnHide();
        }
    }

    /// <summary>
    /// Level progress and history are cleared before the stored user data is wiped.
    /// </summary>
    public void ClearLevelData()
    {
        valriren.LevelManager.Instance.ProgressInfo.Clear();
        valriren.LevelManager.Instance.HistoryRecords.Clear();
        ClearUserData();
        UniLog.Log("clear level data");
        if (mSetManager)
        {
            mSetManager.OnHide();
        }
    }

    public void DifficultChange()
    {
        SiegePrefs.IsDifficultyNormal = !SiegePrefs.IsDifficultyNormal;
        UdpateDifficulty();
        StartCoroutine(WaitAndHide(1f));
    }

    private void UdpateDifficulty()
    {
        if (m_difficultyLabel)
        {
            if (SiegePrefs.IsDifficultyNormal)
            {
                m_difficultyLabel.text = "Difficulty:Normal";
            }
            else
            {
                m_difficultyLabel.text = "Difficulty:Easy";
            }
        }
    }

    IEnumerator WaitAndHide(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (mSetManager)
        {
            mSetManager.OnHide();
        }
    }

    void Awake()
    {
        // The settings manager may be absent, so each later use checks it before calling.
        mSetManager = GetComponentInParent<StartSettingMgr>();
        UdpateDifficulty();
    }
    void OnDestroy()
    {
        mSetManager = null;
    }
}
}
