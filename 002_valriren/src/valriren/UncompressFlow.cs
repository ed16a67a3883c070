/*
 * Decompresses the files in the list the asset manager returns, on a background thread, writing
 * each result over its original file. EnterFlow starts the thread, or ends the step at once when
 * the list is empty. The thread empties the list, updates and saves the index, then sets isResult,
 * which WaitFlow returns. OnDestroy saves the index and removes any half-written output of the
 * file in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace valriren
{
	public class UncompressFlow : GameFlow
	{
		private bool isResult;
		
		private Thread uncompressThread;
		
		/// <summary>
		/// Persistent data path, copied before the thread starts; the thread and the path check
		/// both build file paths from it.
		/// </summary>
		private string path;
		/// <summary>
		/// Name of the file currently being decompressed, so OnDestroy can remove its .un output.
		/// </summary>
		private string uncompressingName = string.Empty;
		
		List<LocalIndexInfo> uncompressList = new List<LocalIndexInfo>();
		private int uncompresssCount;
		
		public UncompressFlow ()
		{
		}
		
		public override void EnterFlow ()
		{
			base.EnterFlow ();
			
			uncompressList = GameMgr.Assets.GetUncompressList();
			
			UniLog.Log("Enter UncompressFlow , "+ uncompressList.Count);
			if(uncompressList.Count > 0)
			{
				// The starting count, kept because the thread shrinks the list as it works.
				uncompresssCount = uncompressList.Count;
				path = VerConfig.PersistentDataPath;
				
				uncompressThread = new System.Threading.Thread(reThread);
				uncompressThread.Start();
			}
			else
			{
				isResult = true;
			}
		}
		
		public override bool WaitFlow ()
		{
			base.WaitFlow ();
			if(null!=uncompressThread)
			{
				if(null!=uncompressList && uncompressList.Count !=  0)
				{
					UI_MainMenu.Instance.UpdateProgressBar(1, uncompresssCount/uncompressList.Count);
				}
				else
				{
					UI_MainMenu.Instance.UpdateProgressBar(1, 1);
				}
			}
			return isResult;
		}
		
		public override void EndFlow ()
		{
			base.EndFlow ();
		}
		
		/// <summary>
		/// Accepts a name only if it resolves under path plus a separator; any path error counts as
		/// outside.
		/// </summary>
		private bool IsInsideDataPath(string name)
		{
			try
			{
				string root = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
				string full = Path.GetFullPath(Path.Combine(root, name));
				string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
				return full.StartsWith(prefix, System.StringComparison.Ordinal);
			}
			catch(System.Exception)
			{
				return false;
			}
		}
		
		private bool UncompressFileLZMA(string inFile,string outFile)
		{
			UniLog.Log("Begin UncompressLZMA File : "+inFile);
			FileStream inStream = null;
			FileStream outStream = null;
			try
			{
				inStream = new FileStream(inFile,FileMode.Open);
				outStream = new FileStream(outFile,FileMode.Create);
				
				SevenZip.Compression.LZMA.Decoder dec = new SevenZip.Compression.LZMA.Decoder();
				
				//LZMA 属性
				byte[] properties = new byte[5];
				// The stream starts with 5 LZMA property bytes and an 8-byte uncompressed length,
				// read in machine byte order; the compressed data follows.
				inStream.Read(properties,0,5);
				
				//未压缩数据大小
			    byte[] fileLengthBytes = new byte[8];
				inStream.Read(fileLengthBytes,0,8);
				long fileLength = System.BitConverter.ToInt64(fileLengthBytes,0);
				
				
				dec.SetDecoderProperties(properties);
				dec.Code(inStream,outStream,inStream.Length,fileLength,null);
				
				outStream.Flush();
				outStream.Close();
				inStream.Close();
				return true;
			}
			catch(System.ApplicationException e)
			{
				// Only ApplicationException is caught here; the method then returns false and the
				// caller keeps the original file.
				UniLog.LogError("uncompressLZMA flow, already uncompressed : "+e.Message);
				if(null != outStream)
				{
					outStream.Flush();
					outStream.Close();
				}
				if(null != inStream)
				{
					inStream.Close();
				}
			}
			return false;
		}
		
		private bool UncompressFile(string input_file,string output_file)
		{
			UniLog.Log("Begin Uncompress File : "+input_file);
			ICSharpCode.SharpZipLib.Zip.ZipInputStream zis = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(input_file));
			ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry = null;
			FileStream fs = null;
			try
			{
	            // Only the first entry of the archive is extracted; an archive with no entries
	            // creates no output and returns false.
	            if((theEntry = zis.GetNextEntry())!=null)
	            {
					fs = File.Create(output_file);
		            int size = 2048;
		            byte[] data = new byte[2048];
		            while(true)
		            {
		                size = zis.Read(data,0,data.Length);
		                if(size > 0)
		                    fs.Write(data,0,size);
		                else
		                    break;
		            }
	            }
				
				if(null != zis)
				{
					zis.Close();
					zis.Dispose();
				}
				if(null != fs)
				{
					fs.Close();
					fs.Dispose();
				}
				if(null != theEntry)
				{
					theEntry = null;
				}
				return null != fs;
			}
			catch(ICSharpCode.SharpZipLib.Zip.ZipException ex)
			{
				if(null != zis)
				{
					zis.Close();
					zis.Dispose();
				}
				if(null != fs)
				{
					fs.Close();
					fs.Dispose();
				}
				if(null != theEntry)
				{
					theEntry = null;
				}
				UniLog.LogError("uncompress flow, already uncompressed or : "+ex.Message);
			}
			return false;
		}
		
		private void reThread()
		{
			lock(((System.Collections.ICollection)uncompressList).SyncRoot)
			{
				// Always takes the head of the list and removes it afterwards, so each entry is
				// handled once.
				while(uncompressList.Count>0)
				{
					if(!IsInsideDataPath(uncompressList[0].filename))
					{
						UniLog.LogError("uncompress flow, skip entry : "+uncompressList[0].filename);
						uncompressList.RemoveAt(0);
						continue;
					}
					string filepath = path+"/"+uncompressList[0].filename;
					uncompressingName = uncompressList[0].filename;
					
					string[] arr = uncompressingName.Split('.');
					// The text after the last dot picks the decoder: "resource" files use LZMA,
					// and every other name is read as a zip archive.
					string ext = arr[arr.Length - 1];
					
					bool unCompressResult = false;
				 	if(ext == "resource")
					{
						if(UncompressFileLZMA(filepath, filepath+".un"))
						{
							unCompressResult = true;
							UniLog.Log("uncompressfileLZMA successful : "+filepath);
						}
					}
					else
					{
						if(UncompressFile(filepath,filepath+".un"))
						{
							unCompressResult = true;
							UniLog.Log("uncompressfile successful : "+filepath);
						}
					}
					
					// Output goes to a .un file first and replaces the original only on success,
					// so a failure leaves the compressed file in place.
					if(unCompressResult)
					{
						File.Delete(filepath);
				  		File.Move(filepath+".un",filepath);
					}
					
					// The entry is marked as not needing decompression and written to the index
					// whether or not decompression succeeded.
					LocalIndexInfo item = uncompressList[0];
					item.needCompress = false;
					
					GameMgr.Assets.UpdateLocalResIndex(item);
					
					uncompressList.RemoveAt(0);
				}
				
				GameMgr.Assets.SaveLocalResIndex();
				isResult = true;
			}
		}
		
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			GameMgr.Assets.SaveLocalResIndex();
			// Deletes the .un file of the entry being processed, if one was left behind.
			string filepath = path+"/"+uncompressingName+".un";
			if(File.Exists(filepath))
			{
				File.Delete(filepath);	
			}
		}
	}
}
