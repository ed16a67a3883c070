/*
 * Reads the first line of compatibility.version in the persistent data folder and compares it with
 * a built-in marker. When the file is missing or the line differs, it deletes the whole persistent
 * data folder and writes the marker back. The step finishes on its first poll.
 */
using UnityEngine;
using System.IO;

namespace valriren
{
	//兼容性检查
	public class CompatibilityFlow : GameFlow
	{
		private const string CompatibilityVersion = "2005122102";
		
		public CompatibilityFlow()
		{
		}
		
		public override void EnterFlow ()
		{
			base.EnterFlow ();
			
			CommonDialog.ShowBox("Check Version Compatibility ...");
			bool flag = false;
		    string compatibilityPath = VerConfig.PersistentDataPath+"/compatibility.version";
			if(File.Exists(compatibilityPath))
			{
				using(StreamReader sr = File.OpenText(compatibilityPath))
				{
					string str = sr.ReadLine();
					if(str != CompatibilityVersion)
						flag = true;
					sr.Close();						
				}
			}
			else
			{
				flag = true;
			}
			
			// A mismatch removes everything under the persistent data path, so later steps start
			// with no local files left from an earlier build.
			if(flag)
			{
				//删除持久数据目录
				DirectoryInfo di = new DirectoryInfo(VerConfig.PersistentDataPath);
				if(di.Exists)
				{
					di.Delete(true);
					VerConfig.JudgeDirectory = true;
					compatibilityPath = VerConfig.PersistentDataPath+"/compatibility.version";
				}
				using(StreamWriter sw = File.CreateText(compatibilityPath))
				{
					sw.WriteLine(CompatibilityVersion);
					sw.Close();
				}
			}
		}
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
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
