/*
 * Mirrors GameMgr's login state. The panel itself shows while logging in or after a failure, and
 * the menu object shows when logged in, ignored, or in any other state. Awake applies the current
 * state first and then subscribes, so the view is right before any change fires.
 */
using UnityEngine;
using valriren;

public class UI_LoginPanel : MonoBehaviour
{
	public UILabel tipLabel;
	public UIButton[] panelBtns;
	public GameObject MenuGameobject;

	void Awake()
	{
		OnUserLogin(GameMgr.loginState, string.Empty);
		GameMgr.LoginStateChangeCallback += OnUserLogin;
	}

	void OnDestroy()
	{
		GameMgr.LoginStateChangeCallback -= OnUserLogin;
	}

	protected void OnUserLogin(LoginState state, string msg)
	{
		switch (state)
		{
		case LoginState.Logined:
			SetPanel(false);
			SetMenuBtns(true);
			break;
		case LoginState.Logining:
			SetPanel(true);
			SetTip("Connecting to server. Please wait...");
			SetPanelBtns(false);
			SetMenuBtns(false);
			break;
		case LoginState.LoginFailed:
			SetPanel(true);
			// The failure message from the callback is appended below the fixed text.
			SetTip("Connection failed!\n" + msg);
			SetPanelBtns(true);
			SetMenuBtns(false);
			break;
		default:
			SetPanel(false);
			SetMenuBtns(true);
			break;
		}
	}

	protected void SetTip(string tip)
	{
		if (tipLabel)
			tipLabel.text = tip;
	}

	protected void SetPanel(bool enable)
	{
		// Deactivating its own object keeps the callback subscription, so a later state change can
		// show the panel again.
		gameObject.SetActive(enable);
	}

	protected void SetPanelBtns(bool enable)
	{
		if (panelBtns != null && panelBtns.Length > 0)
		{
			foreach (UIButton btn in panelBtns)
			{
				if (btn)
					btn.gameObject.SetActive(enable);
			}
		}
	}

	protected void SetMenuBtns(bool enable)
	{
		MenuGameobject.SetActive(enable);
	}

	public void OnBtnIgnore()
	{
		SetPanel(false);
		SetMenuBtns(true);
	}

	public void OnBtnRetry()
	{
		// The outcome of the retry arrives through LoginStateChangeCallback.
		GameMgr.Login();
	}
}
