/*
 * Ends the update chain. It tidies the local resource index and applies debug switches read from
 * the Switch text asset. On its first poll it closes the dialog and hands control to login.
 */
using UnityEngine;
using System;

namespace valriren
{
	//the last flow
	public class CompleteFlow : GameFlow
	{
		private IUpdateSysCallBack m_callBack;
		public CompleteFlow(IUpdateSysCallBack callBack)
		{
			m_callBack = callBack;
		}
		
		public override void EnterFlow ()
		{
			base.EnterFlow ();
			
			GameMgr.Assets.FormatResIndex();
			GlobalData.UpdateResource = false;
			
			UniLog.Log("Enter completeFlow");
			
			//read remote switch
			var textIns = AssetsMgr.Load<AssetText>("Switch");
			
			// Up to four ':'-separated fields turn on the console, logs, warnings and errors, in
			// that order; only the exact value "1" enables one, and a missing field disables it,
			// so "1:0:1" leaves errors off.
			string[] arr = textIns.text.Split(':');
			ConsoleMgr.showConsole = (arr.Length >= 1 && arr[0] == "1")?true:false;
			UniLog.enableLog = (arr.Length >= 2 && arr[1] == "1")?true:false;
			UniLog.enableWarning = (arr.Length >= 3 && arr[2] == "1")?true:false;
			UniLog.enableError = (arr.Length >= 4 && arr[3] == "1")?true:false;
			
			if(UI_MainMenu.Instance != null)
			{
				UI_MainMenu.Instance.ShowVersion();
			}
		}
		
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
			CommonDialog.CloseBox();
			
			//go to login
			m_callBack.ChangeToLoginSys();
			return true;
		}
		
		public override void EndFlow ()
		{
			base.EndFlow ();
		}

		public override void OnGUI ()
		{
			base.OnGUI ();
		}
	}
}
