/*
 * Downloads the server configuration as JSON and stores it in VerConfig.ServerConfig. EnterFlow
 * reads the local resource index and then starts the request. WaitFlow is polled until the
 * response arrives, and it returns true only after a successful parse. On an error it offers Quit
 * or Retry, and Retry starts a new request.
 */
using UnityEngine;


namespace valriren
{
	/// <summary>
	/// Check flow.
	/// </summary>
	public class CheckFlow : GameFlow
	{
		private WWW	www;
		
		public CheckFlow()
		{
			
		}
		
		private void Connect()
		{
			string title = "Connect to resource server ...";
			CommonDialog.ShowBox(title);
			www = new WWW(VerConfig.GameConfig_URL);
		}
		
		public override void EnterFlow()
		{
			base.EnterFlow ();
			GameMgr.Assets.ReadLocalResIndex();
			Connect();
		}
		
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
			
			if(null != www)
			{
				if(www.isDone)
				{
					if(string.IsNullOrEmpty(www.error))
					{
					 	VerConfig.ServerConfig = ZenneRex.EasyJson.EasyJson.ToObject<ServerConfigInfo>(www.text);
						UniLog.Log(www.text);
						UniLog.Log(VerConfig.ServerConfig.version);
						UniLog.Log(VerConfig.ServerConfig.build);
						UniLog.Log(VerConfig.ServerConfig.res);
						return true;
						
					}
					else
					{
						UniLog.LogError("CheckFlow error : "+www.error);
						// Clearing the request stops this error branch from running again on each
						// poll while the dialog is open; WaitFlow keeps returning false until
						// Retry calls Connect.
						www = null;
						CommonDialog.ShowBox("Can't connect resource server,try again or not?","Quit","Retry");
						
						CommonDialog.Instance.LeftAction = delegate(string msg) {
							Application.Quit();	
						};
						
						CommonDialog.Instance.RightAction = delegate(string msg) {
							Connect();
						};
					}
				}
			}
			return false;
		}
		
		public override void EndFlow ()
		{
			base.EndFlow ();
			www = null;
		}
		
		public override void OnGUI ()
		{
			base.OnGUI ();
		}
	}
}
