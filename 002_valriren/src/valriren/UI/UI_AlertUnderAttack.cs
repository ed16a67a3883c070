/*
 * Single-instance under-attack popup. Show creates it once and Hide closes it. OnStart doubles the
 * parent's scale and starts a once-per-second countdown from 300. The countdown is shown with
 * RemainTimeString and stops at zero. Terminate cancels the countdown.
 */
using UnityEngine;
using valriren.UI.Framework.External;

namespace valriren.UI
{
/// <summary>
/// 正在被攻击提示
/// </summary>
public class UI_AlertUnderAttack : UICustomAlert
{
    /// <summary>
    /// 提示问题
    /// </summary>
    public UILabel m_contentLabel;
    /// <summary>
    /// 显示剩余时间
    /// </summary>
    public UILabel m_waitTimeLabel;

    //被攻击提示弹窗
    static UI_AlertUnderAttack m_alter;

    static string PrefabPath { get { return "UI/Framework/UIAlertUnderAttack"; } }

    /// <summary>
    /// 显示窗口
    /// </summary>
    public static void Show()
    {
        if (m_alter == null)
        {
            m_alter = UtilUI.AddChild<UI_AlertUnderAttack>(PrefabPath, false);
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public static void Hide()
    {
        if (m_alter != null)
        {
            m_alter.Close();
        }
    }

    int m_passedTime;
    /// <summary>
    /// Countdown length in seconds; after 300 ticks the label stays at zero.
    /// </summary>
    int m_totalTime = 300;

    protected override void Terminate()
    {
        base.Terminate();

        CancelInvoke("UpdateTime");
        if (m_alter != null)
            Destroy(m_alter);
    }
    protected override void SetUIValues()
    {
        this.Title = UtilLocalization.GetContent("txt_ui_Warning");
        this.m_contentLabel.text = UtilLocalization.GetContent("txt_ui_Attacking");
        this.userInteractionEnabled = false;
    }


    protected override void OnStart()
    {
        m_alter.transform.parent.transform.localScale = new Vector3(2, 2, 1);

        m_passedTime = 0;
        // The first tick comes after 1 s and then once per second. For example, after 10 ticks the
        // label shows the time for 290.
        InvokeRepeating("UpdateTime", 1, 1);
    }

    void UpdateTime()
    {
        m_passedTime++;

        // The clamp keeps the shown value between 0 and m_totalTime as m_passedTime keeps growing.
        m_waitTimeLabel.text = UtilTime.RemainTimeString(Mathf.Clamp(m_totalTime - m_passedTime,0,m_totalTime));
    }

  
}
}
