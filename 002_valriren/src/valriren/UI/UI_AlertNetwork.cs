/*
 * Network waiting popup. Show instantiates the prefab and stores the title, content, callback and
 * close options; SetUIValues applies them later, and OnShown runs the stored callback once. The
 * generic Show uses that callback to send a game-server command only after the popup has appeared.
 * The popup closes on response or error, and the result then goes to the caller's handlers.
 * ShowConnectingServer fills in localized title and content.
 */
using UnityEngine;
using System;

using valriren.UI.Framework.External;
using valriren.UI;

namespace valriren.UI
{
public class UI_AlertNetwork : UICustomAlert
{
    public UILabel m_contentLabel;

    private string mContent;
    private string mTitle;
    private Action m_closeCallback;
    private Action<UI_AlertNetwork> mCallback;
    private bool m_isCloseBtnEnable;

    public static void ShowConnectingServer<T>(ZenneRex.GameServerSDK.GameCommand<T> command, Action<T> onResponse = null, Action<ZenneRex.GameServerSDK.GameServerError> onError = null)
        where T : ZenneRex.GameServerSDK.GameCommandResponse
    {
        Show<T>(UtilLocalization.GetDisplayName("Waiting"), UtilLocalization.GetDisplayName("ConnectingServer"), command, onResponse, onError);
    }

    public static void Show<T>(string title, string content, ZenneRex.GameServerSDK.GameCommand<T> command, Action<T> onResponse = null, Action<ZenneRex.GameServerSDK.GameServerError> onError = null)
        where T : ZenneRex.GameServerSDK.GameCommandResponse
    {
        Show(
            title,
            content,
            (alert) =>
            {
                // Sent from the shown callback, so the popup is already visible while the request
                // is outstanding.
                ZenneRex.GameServerSDK.GameServerAPI.Client.Game(command,
                    (response) =>
                    {
                        // The popup is hidden before the caller's handler runs, on both the
                        // success and error paths.
                        alert.Hide();
                        if (onResponse != null)
                            onResponse(response);
                    },
                    (error) =>
                    {
                        alert.Hide();
                        if (onError != null)
                            onError(error);
                    });
            },
            false,
            null);
    }

    public static UI_AlertNetwork Show(string title, string content, Action<UI_AlertNetwork> callback, bool isCloseBtnEnable = false, Action closeCallback = null)
    {
        UI_AlertNetwork alert = UtilUI.AddChild<UI_AlertNetwork>(PrefabPath, false);
        alert.mTitle = title;
        alert.mContent = content;
        alert.mCallback = callback;
        alert.m_closeCallback = closeCallback;
        alert.m_isCloseBtnEnable = isCloseBtnEnable;
        return alert;
    }

    private void Hide()
    {
        // mAlert comes from the base class; Hide does nothing while it is null.
        if (mAlert != null)
        {
            mAlert.Close();
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        if (mCallback != null)
        {
            mCallback(this);
            // Cleared after the call, so a later OnShown does not resend the command.
            mCallback = null;
        }
    }


    static string PrefabPath { get { return "UI/Framework/UIAlertNetwork"; } }

    public static void Hide(UI_AlertNetwork alert)
    {
        if (alert != null)
        {
            alert.Close();
        }
    }

    protected override void Terminate()
    {
        m_closeCallback = null;

        base.Terminate();
    }
    protected override void SetUIValues()
    {
        this.Title = mTitle;
        this.m_contentLabel.text = mContent;
        // Interaction is enabled only when the caller passed isCloseBtnEnable.
        this.userInteractionEnabled = m_isCloseBtnEnable;
    }

    protected override void OnClose()
    {
        if (m_closeCallback != null)
            m_closeCallback();

        // Cleared after the call, so the close callback runs at most once; Terminate also clears
        // it.
        m_closeCallback = null;
    }
}
}
