/*
 * Keeps an index of downloaded resource files and sends each load request either to files under
 * the persistent data path or to Unity's Resources folder. ReadLocalResIndex fills the local index
 * from a colon-separated file. CalculateDownloadList compares that index with a server list,
 * queues downloads and deletes files the server no longer lists. FormatResIndex turns the local
 * index into a lookup keyed by name without extension, which LoadRes and Instantiate consult, and
 * names missing from that lookup fall back to Resources. Instantiate and Destroy share per-name
 * counters in InsDic, so a prefab's bundle asset is released when its last counted instance is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;


namespace valriren
{
    public class AssetsMgr
    {

        private TextRes textRes;
        private BundleRes bundleRes;

        /// <summary>
        /// Keyed by file name without extension. Bundle keys have '$' replaced with '/', so
        /// "ui$market.resource" is stored under "ui/market", while the stored filename keeps
        /// "ui$market" for the bundle file lookup.
        /// </summary>
        private Dictionary<string, ResInfo> resIndex = new Dictionary<string, ResInfo>();
        /// <summary>
        /// Mirrors the index file and is keyed by the full file name with extension; changes reach
        /// disk only through SaveLocalResIndex.
        /// </summary>
        private Dictionary<string, LocalIndexInfo> localSourceResIndex = new Dictionary<string, LocalIndexInfo>();
        /// <summary>
        /// Rebuilt by each CalculateDownloadList call and handed out by reference through
        /// GetDownloadList.
        /// </summary>
        private List<ServerIndexInfo> downloadList = new List<ServerIndexInfo>();

        /// <summary>
        /// Keyed by the prefab name exactly as passed to Instantiate, not lowercased; its index
        /// field numbers clones and its count field tracks the live ones for Destroy.
        /// </summary>
        private Dictionary<string,InsObject > InsDic = new  Dictionary<string ,InsObject > ();


        public AssetsMgr()
        {
            textRes = new TextRes();
            bundleRes = new BundleRes();
        }


        /// <summary>
        /// Each line has the form filename:hash:flag:compressHash, and a flag of "1" marks the file
        /// as compressed. Lines with fewer than four fields are skipped. A missing index file
        /// leaves the index empty, and a file name that appears twice makes Dictionary.Add throw.
        /// </summary>
        public  void ReadLocalResIndex()
        {
            localSourceResIndex.Clear();
            if (File.Exists(VerConfig.LocalResIndex))
            {
                using (StreamReader sr = File.OpenText(VerConfig.LocalResIndex))
                {
                    while (sr.Peek() >= 0)
                    {
                        string[] line = sr.ReadLine().Split(':');
                        if (line != null && line.Length >= 4)
                        {
                            LocalIndexInfo ii;
                            ii.filename = line[0];
                            ii.hash = line[1];
                            ii.needCompress = (line[2] == "1") ? true : false;
                            ii.compressHash = line[3];
                            localSourceResIndex.Add(ii.filename, ii);
                        }
                    }
                    sr.Close();
                }
            }
            UniLog.Log("ReadLocalResIndex Success!");
        }
        /// <summary>
        /// Writes the same four-field format that ReadLocalResIndex parses and overwrites the whole
        /// file.
        /// </summary>
        public void SaveLocalResIndex()
        {
            using (StreamWriter sw = File.CreateText(VerConfig.LocalResIndex))
            {
                foreach (LocalIndexInfo ii in localSourceResIndex.Values)
                {
                    string line = ii.filename + ":" + ii.hash + ":" + ((ii.needCompress == false) ? "0" : "1") + ":" + ii.compressHash;
                    sw.WriteLine(line);
                }
                sw.Close();
            }
            UniLog.Log("SaveLocalResIndex Success !");
        }

        /// <summary>
        /// Splits each name at dots and uses only the first two parts, so every name must contain a
        /// dot. "a.b.csv" gets extension "b", stays NONE and is dropped, as is any entry whose
        /// extension is not listed. The bundle manifest is loaded afterwards because bundle lookups
        /// depend on it.
        /// </summary>
        public void FormatResIndex()
        {
            resIndex.Clear();
            foreach (var value in localSourceResIndex.Values)
            {
                ResInfo info;
                string[] fs = value.filename.Split('.');
                info.filename = fs[0];
                info.extension = fs[1];
                info.type = ResType.NONE;
                switch (fs[1])
                {
                    case "txt":
                    case "csv":
                    case "bytes":
                    case "json":
                    case "config":
                        info.type = ResType.TEXTASSET;
                        break;
                    case "resource":
                        info.type = ResType.BUNDLEASSET;
                        break;

                }
                if (info.type == ResType.TEXTASSET)
                {
                    resIndex.Add(info.filename,info) ;
                }
                else if (info.type == ResType.BUNDLEASSET)
                {
                    resIndex.Add(info.filename.Replace("$", "/"), info);
                }
            }
            bundleRes.LoadManifest();

        }
        /// <summary>
        /// Inserts or replaces by file name, in memory only.
        /// </summary>
        public void UpdateLocalResIndex(LocalIndexInfo value) {
			if (localSourceResIndex.ContainsKey(value.filename))
			{
				localSourceResIndex[value.filename] = value;
			}
			else {
				localSourceResIndex.Add(value.filename, value);
			}

		}

        /// <summary>
        /// A server file is queued when it has no local entry or its hash differs. With hashcheck
        /// set, the file on disk is hashed and compared with compressHash if the local entry is
        /// marked compressed, and with hash otherwise. Without hashcheck, only the recorded local
        /// hash is compared. A missing file hashes to an empty string, so it differs from any
        /// non-empty server hash.
        /// </summary>
        public void CalculateDownloadList(List<ServerIndexInfo> serverIndexList)
        {
            Dictionary<string, string> serverFiles = new Dictionary<string, string>();
            downloadList.Clear();
            for (int i = 0, j = serverIndexList.Count; i < j; i++)
            {
				// In the Windows editor, .resource files are skipped before being added to
				// serverFiles, so the cleanup below also deletes local bundle files and their
				// index entries.
				if (Application.platform == RuntimePlatform.WindowsEditor) {
					string[] s = serverIndexList[i].filename.Split('.');
					if (s[s.Length - 1] == "resource") {
						continue;
					}
				}
                // Throws if the server list holds the same file name twice.
                serverFiles.Add(serverIndexList[i].filename, serverIndexList[i].filename);
                if (localSourceResIndex.ContainsKey(serverIndexList[i].filename))
                {
                    if (serverIndexList[i].hashcheck)
                    {
                        LocalIndexInfo ii = localSourceResIndex[serverIndexList[i].filename];
                        if (ii.needCompress)
                        {
                            if (VerTool.FetchMD5(VerConfig.PersistentDataPath + "/" + serverIndexList[i].filename) != serverIndexList[i].compressHash)
                            {
                                downloadList.Add(serverIndexList[i]);
                            }
                        }
                        else
                        {
                            if (VerTool.FetchMD5(VerConfig.PersistentDataPath + "/" + serverIndexList[i].filename) != serverIndexList[i].hash)
                            {
                                downloadList.Add(serverIndexList[i]);
                            }
                        }
                    }
                    else
                    {
                        LocalIndexInfo ii = localSourceResIndex[serverIndexList[i].filename];

                        if (ii.hash != serverIndexList[i].hash)
                        {
                            downloadList.Add(serverIndexList[i]);
                        }
                    }
                }
                else
                {
                    downloadList.Add(serverIndexList[i]);
                }

            }
            //删除无用文件
            List<string> removeindex = new List<string>();
            // Names are collected first because a dictionary cannot be changed while it is being
            // enumerated.
            foreach (LocalIndexInfo ii in localSourceResIndex.Values)
            {
                if (!serverFiles.ContainsKey(ii.filename))
                {
                    removeindex.Add(ii.filename);
                }
            }
            for (int i = 0; i < removeindex.Count; i++)
            {
                string path = VerConfig.PersistentDataPath + "/" + localSourceResIndex[removeindex[i]].filename;
                if (File.Exists(path))
                {
                    UniLog.Log("remove unuseful file : " + path);
                    File.Delete(path);
                }
                localSourceResIndex.Remove(removeindex[i]);
            }

            // Save paths point to the same persistent location that the hashes above were read
            // from.
            for (int i = 0; i < downloadList.Count; i++)
            {
                downloadList[i].state = ServerIndexState.WAITING;
                downloadList[i].savepath = VerConfig.PersistentDataPath + "/" + downloadList[i].filename;
                UniLog.Log("download : " + downloadList[i].filename);
            }
        }

        /// <summary>
        /// Returns the live list, so a later CalculateDownloadList call changes what callers
        /// already hold.
        /// </summary>
        public List<ServerIndexInfo> GetDownloadList()
        {
            return downloadList;
        }

        /// <summary>
        /// Builds a new list of the compressed entries, in dictionary enumeration order.
        /// </summary>
        public List<LocalIndexInfo> GetUncompressList()
        {
            List<LocalIndexInfo> uncompresslist = new List<LocalIndexInfo>();
            foreach (LocalIndexInfo ii in localSourceResIndex.Values)
            {
                if (ii.needCompress)
                {
                    uncompresslist.Add(ii);
                }
            }
            return uncompresslist;
        }

        /// <summary>
        /// These static entry points delegate to the instance at GameMgr.Assets.
        /// </summary>
        public static T Load<T>(string name) where T : UnityEngine.Object
        {
            return GameMgr.Assets.LoadRes<T>(name);

        }
        public static void UnloadAsset(UnityEngine.Object ob)
        {
            GameMgr.Assets.UnloadRes(ob);
        }
        public static UnityEngine.Object Load(string name)
        {
            return GameMgr.Assets.LoadRes(name);

        }

        /// <summary>
        /// For AssetText, the TextAsset's text and bytes are copied into a new AssetText and the
        /// TextAsset is unloaded at once. A TextAsset that is not found still yields an AssetText,
        /// with null text and bytes.
        /// </summary>
        private static T ResourceLoad<T>(string name) where T : UnityEngine.Object
        {
            if (typeof(T) == typeof(AssetText))
            {
                TextAsset ta = Resources.Load<TextAsset>(name);
                AssetText at = new AssetText();
                at.Init(ta);
                Resources.UnloadAsset(ta);
                return at as T;
            }
            else
            {
                return Resources.Load<T>(name);
            }
        }
        /// <summary>
        /// AssetText objects are skipped because no Resources asset remains behind them after
        /// ResourceLoad.
        /// </summary>
        private static void ResourceUnloadAsset(UnityEngine.Object ob) {
            if (ob is AssetText)
            {
                return;
            }
            else {
                Resources.UnloadAsset(ob);
            }
        }

        /// <summary>
        /// Builds the lookup at most once; if resIndex already has entries, the call does nothing.
        /// </summary>
        public void ResourceSimulate()
        {
            if (resIndex.Values.Count == 0)
            {
                ReadLocalResIndex();
                FormatResIndex();
            }


        }


        /// <summary>
        /// The name is lowercased for the lookup. Bundle clones are named name#N, where N is the
        /// per-name index after pre-increment, and Destroy parses that suffix. Unindexed names load
        /// from Resources and keep the plain name. Text and NONE entries return null.
        /// </summary>
        public GameObject Instantiate(string name)
        { 	
			string n = name.ToLower();
			if (resIndex.ContainsKey(n))
			{
                switch (resIndex[n].type)
                {
                    case ResType.NONE:
                        break;
                    case ResType.TEXTASSET:

                        break;
                    case ResType.BUNDLEASSET:
				        UnityEngine.Object ob = bundleRes.LoadRes(resIndex[n].filename);
                        GameObject go = UnityEngine.Object.Instantiate(ob) as GameObject;

                        if (!InsDic.ContainsKey(name))
                        {
                            InsObject o = new InsObject();
                            InsDic.Add(name, o);
                        }
                        go.name = name + "#" + (++InsDic[name].index).ToString();
                        InsDic[name].count++;
                        
				        return go;
                }
			}
			else
			{
				UnityEngine.Object ob =  Resources.Load(name);
				GameObject go =  UnityEngine.Object.Instantiate(ob) as GameObject;
				go.name = name;
				return go;
			}
            return null;
        }

        /// <summary>
        /// Only objects named name#N take part in counting. When a name's live count reaches zero,
        /// its bundle asset is released. The InsDic entry stays in place, so the index keeps
        /// increasing.
        /// </summary>
        public void Destroy(GameObject ob,bool immediate=false) {
            string sName = ob.name;
            if (immediate)
            {
                UnityEngine.Object.DestroyImmediate(ob);
            }
            else
            {
                UnityEngine.Object.Destroy(ob);
            }
            // A name containing more than one '#' splits into more than two parts and is not
            // counted.
            string[] fs = sName.Split('#');
            if (fs.Length == 2 && InsDic.ContainsKey(fs[0]))
            {
                if (--InsDic[fs[0]].count == 0)
                {
                    string name = fs[0].ToLower();
                    bundleRes.UnloadRes(resIndex[name].filename);
                }
            }
        }

        /// <summary>
        /// Resets the instance counters and unloads every bundle through BundleRes.UnloadAllRes,
        /// including bundles used by live objects.
        /// </summary>
        public void UnloadAllRes()
        {
            InsDic.Clear();
            bundleRes.UnloadAllRes();
        }

        /// <summary>
        /// Looks up only the last path segment, so "ui/config/levels" resolves to the "levels"
        /// entry. Text entries are read from disk as the file name plus its extension. Bundle and
        /// NONE entries give null. Unindexed names go to ResourceLoad with the full path.
        /// </summary>
        private T LoadRes<T>(string name) where T : UnityEngine.Object
        {
            string[] fs = name.Split('/');

            string filename = fs[fs.Length - 1];
            if (resIndex.ContainsKey(filename)) {
                switch (resIndex[filename].type)
                {
                    case ResType.NONE:
                        break;
                    case ResType.TEXTASSET:
                        return textRes.LoadRes<T>(filename + "."  + resIndex[filename].extension);
                    case ResType.BUNDLEASSET:

                        break;
                    default:
                        break;
                }
            }
            else
            {
                return AssetsMgr.ResourceLoad<T>(name);
            }
            return null;
        }

        /// <summary>
        /// Unlike the generic overload, this looks up the whole lowercased path, which matches the
        /// '/' keys made for bundles. Text entries give null here.
        /// </summary>
        private UnityEngine.Object LoadRes(string name)
        {
			string n = name.ToLower();

            if (resIndex.ContainsKey(n))
            {
                switch (resIndex[n].type)
                {
                    case ResType.NONE:
                        break;
                    case ResType.TEXTASSET:
                        
                        break;
                    case ResType.BUNDLEASSET:
                        return bundleRes.LoadRes(resIndex[n].filename);
                    default:
                        break;
                }
            }
            else
            {
                return Resources.Load(name);
            }
            return null;
        }

        private void UnloadRes(UnityEngine.Object ob)
        {
            AssetsMgr.ResourceUnloadAsset(ob);
        }

        /// <summary>
        /// Each lifecycle call is passed on to both loaders.
        /// </summary>
        public void Start()
        {
			if(textRes != null)textRes.Start();
			if(bundleRes != null)bundleRes.Start();

        }


        public void Update()
        {
			if(textRes != null)textRes.Update();
			if(bundleRes != null)bundleRes.Update();
        }

        public void OnGUI()
        {
			if(textRes != null)textRes.OnGUI();
			if(bundleRes != null)bundleRes.OnGUI();
        }

        public void OnDestroy()
        {
			if(textRes != null)textRes.OnDestroy();
			if(bundleRes != null)bundleRes.OnDestroy();

        }
    }
}
