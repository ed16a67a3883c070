/*
 * Downloads every waiting resource file on a background thread and records each file that passes
 * its hash check in the local resource index. EnterFlow works out how many bytes remain, then
 * starts the thread at once on WiFi, or on other networks after the user confirms. The thread
 * writes the byte counters and the isResult and unCompleted flags. WaitFlow reads them to draw
 * progress, end the step or show a failure dialog. OnDestroy saves the index so files already
 * recorded survive an early exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace valriren
{
	public class DownloadFlow : GameFlow
	{	
		private Thread requestThread;
		
		/// <summary>
		/// Entries shared with the asset manager; state, retry and tempSize are updated here in
		/// place.
		/// </summary>
		private List<ServerIndexInfo> downloadlist;
		private long downloading_total;
		private long downloading_complete;
		
		private bool isResult;
		/// <summary>
		/// Set by the worker when some file has run out of retries, so WaitFlow can show the
		/// failure dialog.
		/// </summary>
		private bool unCompleted;
		
		//计算需要下载的大小
		private long CalculateDownloadSize()
		{
			// Only waiting entries count. A partial .tmp no larger than the declared size is
			// subtracted and kept in tempSize: size 1000 with a 300-byte .tmp adds 700, while a
			// 1200-byte .tmp is ignored and adds the full 1000.
			long len = 0;
			
			for(int i = 0,max = downloadlist.Count;i<max;i++)
			{
				if(downloadlist[i].state == ServerIndexState.WAITING)
				{
					if(File.Exists(downloadlist[i].savepath+".tmp"))
					{
						FileInfo fi = new FileInfo(downloadlist[i].savepath+".tmp");
						int fileSize = (int)fi.Length;
						
						if(downloadlist[i].size - fileSize >= 0)
						{
							downloadlist[i].tempSize = fileSize;
							len += (downloadlist[i].size - fileSize);
						}
						else
						{
							len += downloadlist[i].size;
						}
					}
					else
					{
						len += downloadlist[i].size;
					}				
				}
			}
			return len;
		}
		
		/// <summary>
		/// Also true for an empty list, so an empty download list ends the step at once.
		/// </summary>
		private bool HasCompleted()
		{
			for(int i = 0,max=downloadlist.Count;i<max;i++)
			{
				if(downloadlist[i].state != ServerIndexState.COMPLETED)
				{
					return false;	
				}
			}
			return true;
		}

		/// <summary>
		/// Repeats passes over the list until a pass ends with no failed or restarted file; each
		/// pass holds the list's lock throughout.
		/// </summary>
		private void reThread()
		{
			while(true)
			{
				lock(((System.Collections.ICollection)downloadlist).SyncRoot)
				{
					bool flag = false;

					bool isFileNotExists = false;
					
					for(int i=0,max = downloadlist.Count;i<max;i++)
					{
						if(downloadlist[i].state == ServerIndexState.WAITING)
						{
			  				// After four failed attempts a file stays waiting and is only noted,
			  				// so the thread can still finish and report the failure.
			  				if(downloadlist[i].retry >=4)
							{
								isFileNotExists = true;
							}
							else
							{
								string url = VerConfig.ServerConfig.res+"/"+downloadlist[i].filename;
								string urlsave = downloadlist[i].savepath+".tmp";							
								
								Stream responseStream = null;
								
								FileStream fs = null;
								
								HttpWebRequest webReq = null;
								WebResponse response = null;
								
								int errorID = 0;

								bool isContinue = false;
								long total = 0;
								long tmp = 0;
								
								try
								{
									UniLog.Log("download begin : "+url);
									webReq = WebRequest.Create(url) as HttpWebRequest;
									webReq.Method = "GET";
									webReq.KeepAlive = false;
									webReq.Timeout = 10 * 1000;
					
									total = downloadlist[i].size;
									tmp = 0;
									isContinue = false;
					
									if(File.Exists(urlsave))
									{
										fs = File.OpenWrite(urlsave);
										tmp = fs.Length;
										// A temp file already at or past the declared size is
										// deleted and the pass marked for repeat, so a later pass
										// downloads that file from zero.
										if(total - tmp <= 0)
										{
											fs.Close();
											File.Delete(urlsave);
											errorID = -1;
											flag = true;
											continue;
										}
										else
										{
											isContinue = true;
											fs.Seek(tmp,SeekOrigin.Begin);
										}
									}
									else
									{
										fs = new FileStream(urlsave,FileMode.Create);
									}
					
									// Resuming sends a Range header from the current temp length,
									// with the file already positioned at its end above.
									if(tmp > 0)
									{
										webReq.AddRange((int)tmp);	
									}
									
									response = webReq.GetResponse();
									responseStream = response.GetResponseStream();
								}
								catch(WebException webex )
								{
									UniLog.LogError("download flow error : "+webex.Message);
									if(response != null)
										response.Close();
									if(webReq != null)
										webReq.Abort();
									if(null != fs)
										fs.Close();
									
									errorID = -1;
									downloadlist[i].retry++;
								}
								
								if(errorID < 0)
								{
									flag = true;
								}
								else
								{
									int bufferSize = 8192;
									byte[] buffer = new byte[bufferSize];
									int readLeng = 0;
									try
									{
										readLeng = responseStream.Read(buffer,0,bufferSize);
										while(readLeng>0)
										{
											fs.Write(buffer,0,readLeng);
											downloading_complete += readLeng;
											readLeng = responseStream.Read(buffer,0,bufferSize);
											UniLog.Log("downloading :"+fs.Length+"byte/"+total+"byte----"+(fs.Length*100.0/total).ToString()+"%");
										}
									}
									catch(System.Exception ex)
									{
										UniLog.LogError("download flow error : "+ex.Message);
										fs.Close();
										responseStream.Close();
										response.Close();
										webReq.Abort();
										downloadlist[i].retry++;
										flag = true;
										continue;
									}
									fs.Close();
									responseStream.Close();
									response.Close();
									webReq.Abort();
									
									if(File.Exists(downloadlist[i].savepath))
									{
										File.Delete(downloadlist[i].savepath);
									}
									
									// The hash is taken on the moved file, so a mismatch leaves
									// the file at savepath and no .tmp, and the retry starts from
									// zero.
									File.Move(urlsave,downloadlist[i].savepath);
					
									{
										// Compressed files are checked against compressHash, all
										// others against hash.
										if((!downloadlist[i].compress &&  VerTool.FetchMD5(downloadlist[i].savepath) != downloadlist[i].hash)
											|| (downloadlist[i].compress && VerTool.FetchMD5(downloadlist[i].savepath) != downloadlist[i].compressHash))
										{
											// With size 1000 and tempSize 300, progress drops by
											// 1000 and the total grows by 700, because the next
											// attempt fetches the whole file.
											downloading_complete -= downloadlist[i].size;
											downloading_total -= downloadlist[i].tempSize;
											downloading_total += downloadlist[i].size;
											downloadlist[i].retry++;
											
											flag = true;
											continue;			
										}
									}		
									
									downloadlist[i].state = ServerIndexState.COMPLETED;
									LocalIndexInfo index = new LocalIndexInfo();
									index.filename = downloadlist[i].filename;
									index.hash = downloadlist[i].hash;
									index.needCompress = downloadlist[i].compress;
									index.compressHash = downloadlist[i].compressHash;
									GameMgr.Assets.UpdateLocalResIndex(index);
								}
							}
			  			}
					}
					
					// A clean pass ends the thread. With no exhausted files the index is saved and
					// the step succeeds; otherwise WaitFlow is told to show the failure.
					if(!flag)
					{
						if(!isFileNotExists)
						{
							GameMgr.Assets.SaveLocalResIndex();
							isResult = true;
						}
						else
						{
							unCompleted = true;
						}
						break;
					}
				}
			}
		}

		public override void EnterFlow ()
		{
			base.EnterFlow ();
			UniLog.Log("Enter DownloadFlow");
			
			downloadlist = GameMgr.Assets.GetDownloadList();
			
			if(!HasCompleted())
			{
				downloading_total = CalculateDownloadSize();
				downloading_complete = 0;
			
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
				// On WiFi the download starts without asking; on other networks the dialog shows
				// the remaining size in kb, e.g. 2048000 bytes as 2000.
				if(VerTool.CheckNetWork() == NetWorkType.WIFI)
				{
					ServicePointManager.DefaultConnectionLimit = 256;
					requestThread = new System.Threading.Thread(reThread);
					requestThread.Start();
					
					CommonDialog.CloseBox();
				}
				else 
				{
					CommonDialog.ShowBox("The game needs to update [ff0000]"+(downloading_total/1024.0f)+"(kb)[-] resource,update now?"+ netStr,"Quit","Update");
				
					CommonDialog.Instance.LeftAction = delegate(string msg) {
					Application.Quit();	
				};
				
				CommonDialog.Instance.RightAction = delegate(string msg) {
					ServicePointManager.DefaultConnectionLimit = 256;
					requestThread = new System.Threading.Thread(reThread);
					requestThread.Start();
					
					CommonDialog.CloseBox();
				};
				}
			}
			else
			{
				isResult = true;
			}
		}
		
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
			
			if(null != requestThread)
			{
				// Progress is complete bytes over total bytes, shown only once the thread exists.
				UI_MainMenu.Instance.UpdateProgressBar((float)downloading_complete/downloading_total,0);
			}
			
			if(unCompleted)
			{
				unCompleted = false;
				
				// The worker leaves its loop right after setting unCompleted; isResult stays
				// false, so the step waits on the Quit-only dialog.
				requestThread.Join();
				requestThread = null;
				
				CommonDialog.ShowBox("Some files download fail, please reconnect the server later.","Quit");
				CommonDialog.Instance.CenterAction = delegate(string msg) {
					Application.Quit();	
				};
			}
			return isResult;
		}
		
		public override void EndFlow ()
		{
			base.EndFlow ();
		}
		
		public override void OnGUI ()
		{
			base.OnGUI ();
			
		}
		
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			GameMgr.Assets.SaveLocalResIndex();
		}
	}
}
