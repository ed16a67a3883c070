/*
 * Single-instance reconnect popup. Show stores the reconnect type in static state, then either
 * creates the popup or refreshes the text of the existing one. On start, the popup enlarges its
 * parent in the start scene or in battle game types, wires the reconnect button and raises its
 * depth. Reconnecting closes the popup and calls GameMgr.Login, while OnClose quits the
 * application.
 */
using UnityEngine;
using valriren.UI.Framework.External;

namespace valriren.UI
{
/// <summary>
/// 断线重连提示
/// </summary>
public class UI_AlertReconnect : UICustomAlert
{
    /// <summary>
    /// 提示问题
    /// </summary>
    public UILabel m_contentLabel;
    //提示按钮
    public UIButton m_connectButton;

    //重连提示弹窗
    static UI_AlertReconnect m_alter;

    /// <summary>
    /// Static so that SetUIValues on a newly created instance reads the type Show stored just
    /// before creating it.
    /// </summary>
    static ReconnectType m_reconnectType;

        static string PrefabPath { get { return "UI/Framework/UIAlertReconnect"; } }



    /// <summary>
    /// 显示窗口
    /// </summary>
    public static void Show(ReconnectType reconnectType)
    { 
        m_reconnectType = reconnectType;
        if (m_alter == null)
        {
           m_alter = UtilUI.AddChild<UI_AlertReconnect>(PrefabPath, false);
        }else
        {
            // Refreshes the text for the new type instead of creating a second popup.
            m_alter.SetUIValues();
        }
    }

    protected override void Terminate()
    {
        base.Terminate();

        if (m_alter != null)
            Destroy(m_alter);

        EventDelegate.Remove(m_connectButton.onClick, OnClickReconnect);
    }
    protected override void SetUIValues()
    {
        this.Title = UtilLocalization.GetContent("txt_ui_Warning");
        // A type not handled here leaves the content label unchanged.
        if (m_reconnectType == ReconnectType.Offline)
        {
            this.m_contentLabel.text = UtilLocalization.GetContent("txt_ui_Offnetwork");
        }
        else if (m_reconnectType == ReconnectType.OtherDeviceOnline)
        {
            this.m_contentLabel.text = "检测到您的其他设备已经登陆，是否继续登陆";
            
        }
        
    }

    protected override void OnStart()
    {
        if (GameMgr.gameState == GameState.StartScene || isInBattleCamera())
        {
            // Doubles the parent's x and y scale in the start scene and in battle game types.
            m_alter.transform.parent.transform.localScale = new Vector3(2, 2, 1);
        }


        EventDelegate.Add(m_alter.m_connectButton.onClick, OnClickReconnect);
        // Depth 700 is set after wiring the button.
        Depth = 700;
    }


    protected override void OnClose()
    {
        base.OnClose();

        // A close that goes through OnClose quits the application.
        Application.Quit();
    }

    /// <summary>
    /// True only for the six listed PVP, PVE and replay game types.
    /// </summary>
    bool isInBattleCamera()
    {
        if (GameMgr.gameType == GameType.ASyncPVP || GameMgr.gameType == GameType.AsyncPVP_Replay || GameMgr.gameType == GameType.PVE ||
            GameMgr.gameType == GameType.PVE_MiniLv ||GameMgr.gameType == GameType.SyncPVP || GameMgr.gameType == GameType.SyncPVP_Replay)
        {
            return true;
        }

        return false;
    }

    void OnClickReconnect()
    {
        m_alter.Close();

        GameMgr.Login();
    }
}
}
