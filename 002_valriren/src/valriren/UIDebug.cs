/*
 * In-game debug console with two views. One shows a rolling list of messages sent through the
 * static Log calls; the other shows Unity exceptions and asserts. Both are caught while the
 * component is alive and shown in one NGUI label, and the title of the active view is coloured
 * blue. The static calls reach the scene instance through a lazily found singleton and do nothing
 * when none exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using valriren;

namespace valriren
{
public class UIDebug : MonoBehaviour
{
    const int maxLogCount = 1024;
    const int maxLogShow = 256;

    public UILabel m_label;
    public GameObject m_consoleGO;
    public UISprite m_adapterSprite;
    public UILabel m_infoTitle;
    public UILabel m_errTitle;
    public GameObject logErrorIcon;

    List<string> logList = new List<string>();
    string strInfo
    {
        get
        {
            // Builds the text from at most the last 256 entries, oldest first, one per line.
            int showNum = Mathf.Min(maxLogShow, logList.Count);
            var sb = new System.Text.StringBuilder();
            for (int i = logList.Count - showNum; i <= logList.Count - 1; ++i)
            {
                sb.Append(logList[i]);
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
    string strError = string.Empty;

    int showType;
    int errorCount;

    #region Instance
    protected static UIDebug mInstance;
    protected static UIDebug Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Looked up in the scene on first use, so the static Log calls work even before
                // Awake has run.
                mInstance = FindObjectOfType<UIDebug>();
            }
            return mInstance;
        }
        set
        {
            mInstance = value;
        }
    }
    #endregion
    void Awake()
    {
        Instance = this;
        logList.Clear();
        strError = string.Empty;
        // The console starts hidden, the error view is selected, and the log hook is attached
        // last.
        m_consoleGO.SetActive(false);

        var adapter = UtilUI.ResolutionRatio;
        m_adapterSprite.width = (int)(adapter * Screen.width);

        Show(1);

        if (logErrorIcon != null)
        {
            logErrorIcon.SetActive(false);
        }
        Application.logMessageReceived += OnLogCallback;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= OnLogCallback;
        Instance = null;
    }

    void OnEnable()
    {
        Show(1);
    }

    void OnLogCallback(string name, string stack, LogType type)
    {
        // Only exceptions and asserts are kept; ordinary logs, warnings and errors pass through
        // untouched. Each new error is put in front, so the newest appears at the top.
        if (type == LogType.Exception || type == LogType.Assert)
        {
            if (logErrorIcon != null)
            {
                logErrorIcon.SetActive(true);
            }
            strError = name + "\n" + stack + "======================================================\n" + strError;
            errorCount++;
        }
    }

    /// <summary>
    /// add log
    /// </summary>
    /// <param name="s"></param>
    void LogInfo(string s)
    {
        logList.Add(s);
        if (logList.Count > maxLogCount)
        {
            // When the 1025th entry arrives, the first 768 entries are dropped and 257 remain.
            // This keeps the list bounded while still holding everything the info view shows.
            logList.RemoveRange(0, maxLogCount - maxLogShow);
        }
        // Refreshes the label only while the console is visible and the info view is selected.
        if (isActive && showType == 0)
        {
            Show(0);
        }
    }

    private bool isActive { get { return m_consoleGO != null && m_consoleGO.activeInHierarchy; } }

    void OnClick()
    {
        m_consoleGO.SetActive(!m_consoleGO.activeSelf);
    }

    public void ShowLogPanel()
    {
        m_consoleGO.SetActive(true);
    }

    public void CloseLogPanel()
    {
        m_consoleGO.SetActive(false);
    }

    protected void Show(int showType = 0)
    {
        this.showType = showType;
        // 0 selects the info view and 1 selects the error view. Any other code records the view
        // type but leaves the label and titles unchanged.
        switch (showType)
        {
            case 0:
                m_label.text = strInfo;
                m_infoTitle.color = Color.blue;
                m_errTitle.color = Color.white;
                break;
            case 1:
                m_label.text = strError;
                m_infoTitle.color = Color.white;
                m_errTitle.color = Color.blue;
                break;
        }
    }

    /// <summary>
    /// show tip
    /// </summary>
    public void ShowInfo()
    {
        Show(0);
    }

    /// <summary>
    /// show Error
    /// </summary>
    public void ShowError()
    {
        Show(1);
    }

    static public void Log(string t, string s)
    {
        if (Instance)
        {
            Instance.LogInfo(t + " : " + s);
        }
    }

    static public void Log(string s)
    {
        if (Instance)
        {
            Instance.LogInfo(s);
        }
    }
}
}
