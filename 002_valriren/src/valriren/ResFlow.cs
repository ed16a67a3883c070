/*
 * Fetches resindex.zennerex from the resource server, turns each line into a ServerIndexInfo and
 * passes the list to the asset manager to work out the download list. A failed request offers Quit
 * or Retry. The step ends only after a successful parse.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class ResFlow : GameFlow
	{
		private WWW www;
		
		private List<ServerIndexInfo> serverIndexList = new List<ServerIndexInfo>();
		
		public ResFlow ()
		{
		}
		
		private bool UpdateResJudgment()
		{
			if(!string.IsNullOrEmpty(VerConfig.ServerConfig.res))
			{
				return true;
			}
			return false;
		}
		
		private void CheckDownloadFiles()
		{
			GameMgr.Assets.CalculateDownloadList(serverIndexList);
		}
		
		/// <summary>
		/// Resolves the name against the persistent data path, or against the current folder if
		/// that path is empty. The result must start with that path plus a separator, so "../x" or
		/// an absolute path elsewhere is refused; any exception from path handling also counts as
		/// outside.
		/// </summary>
		private static bool IsInsideDataPath(string name)
		{
			try
			{
				string root = Path.GetFullPath(string.IsNullOrEmpty(VerConfig.PersistentDataPath) ? "." : VerConfig.PersistentDataPath);
				string full = Path.GetFullPath(Path.Combine(root, name));
				string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
				return full.StartsWith(prefix, StringComparison.Ordinal);
			}
			catch(Exception)
			{
				return false;
			}
		}
		
		private void Connect()
		{
			CommonDialog.ShowBox("Getting resource list ...");
			www = new WWW(VerConfig.ServerConfig.res+"/resindex.zennerex");
		}
		
		public override void EnterFlow ()
		{
			base.EnterFlow ();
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
						try{
							//load
							string[] arr = (www.text).Split('\n');
							for(int i=0,max=arr.Length;i<max;i++)
							{
								if(!string.IsNullOrEmpty(arr[i]))
								{
									string[] nameToHash = arr[i].Split(':');
									// Names that would resolve outside the data folder are logged
									// and left out of the list.
									if(!IsInsideDataPath(nameToHash[0]))
									{
										UniLog.LogError("ResFlow skip index entry : "+nameToHash[0]);
										continue;
									}
									ServerIndexInfo item = new ServerIndexInfo();
									item.filename = nameToHash[0];
									item.hash = nameToHash[1];
									item.size = int.Parse(nameToHash[2]);
									item.compress = (nameToHash[3] == "1")?true:false;
									item.hashcheck = (nameToHash[4] == "1")?true:false;
									item.compressHash = nameToHash[5];
									serverIndexList.Add(item);		
								}
							}
							CheckDownloadFiles();
							return true;
						}
						catch(UnityException e)
						{
							UniLog.LogError("ResFlow load index error : "+e.ToString());
						}
					}
					else
					{
						UniLog.LogError("ResFlow error : "+www.error);
						www = null;
						CommonDialog.ShowBox("Get resource list fail,try again or not?","Quit","Retry");
						
						CommonDialog.Instance.LeftAction = delegate(string msg) {
							Application.Quit();	
						};
						
						// Retry starts a new request and closes the dialog, and WaitFlow then
						// polls the new request.
						CommonDialog.Instance.RightAction = delegate(string msg) {
							Connect();
							CommonDialog.CloseBox();
						};
					}
				}
			}
			return false;
		}
		
		public override void EndFlow ()
		{
			base.EndFlow ();
			
			CommonDialog.CloseBox();
			www = null;
		}
		
		public override void OnGUI ()
		{
			base.OnGUI ();
			
		}
	}
}
