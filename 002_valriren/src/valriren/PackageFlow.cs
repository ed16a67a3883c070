/*
 * Compares the installed game version with the server's and stops the update chain when they
 * differ, offering Quit or opening the server's package link. When the versions match, the step
 * ends on its first poll.
 */
using UnityEngine;

namespace valriren
{
	//package flow
	public class PackageFlow : GameFlow
	{
		private bool result;
		
		public PackageFlow ()
		{
		}
		
		private bool UpdatePackageJudgment()
		{
			// Any difference counts, not only a newer server version.
			if(VerConfig.ServerConfig.version != VerConfig.GameVersion)
			{
				return true;
			}
			return false;
		}
		
		public override void EnterFlow ()
		{
			base.EnterFlow ();
			if(UpdatePackageJudgment())
			{
				string netStr = string.Empty;
				switch(VerTool.CheckNetWork())
				{
				case NetWorkType.WIFI:
				netStr = "\n[00ff00](The current network is WIFI)[-]";
				break;
				case NetWorkType.Cellular:
				netStr = "\n[ff0000](The current network is Cellular)[-]";
				break;
				case NetWorkType.NONE:
				netStr = "\n[ff0000](The current network is unknown or unavailable)[-]";
				break;
				}
				
				CommonDialog.ShowBox("Discover a new game version, do you want to update now?"+netStr,"Quit","Update");
				CommonDialog.Instance.LeftAction = delegate(string msg) {
					Application.Quit();	
				};
				
				// result is not set here, so the step keeps waiting after the link opens.
				CommonDialog.Instance.RightAction = delegate(string msg) {
					Application.OpenURL(VerConfig.ServerConfig.package);
				};
			}
			else
			{
				result = true;
			}
		}
		
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
			return result;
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
