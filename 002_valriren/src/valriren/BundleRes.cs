/*
 * Loads assets from bundle files in the persistent data path and keeps two sets of reference
 * counts. One is per asset name in resCache. The other is per bundle file and covers both an
 * asset's own bundle and its manifest dependencies. LoadManifest must succeed before LoadRes or
 * UnloadRes, since both ask the manifest for dependencies. UnloadRes unloads any bundle whose
 * count falls to zero or below, and UnloadAllRes drops everything at once.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace valriren
{
    public class BundleRes
    {
        private AssetBundleManifest bundleManifest;
        private Dictionary<string, AssetBundle> dependenciesBundle = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Counts how many cached asset names use each bundle file, including the asset whose own
        /// bundle it is.
        /// </summary>
        private Dictionary<string, int> dependenciesCount = new Dictionary<string, int>();
        /// <summary>
        /// Holds one loaded object per asset name; resCacheCount holds how many LoadRes calls are
        /// not yet matched by UnloadRes.
        /// </summary>
        private Dictionary<string, Object> resCache = new Dictionary<string, Object>();
        private Dictionary<string, int> resCacheCount = new Dictionary<string, int>();

        public BundleRes()
        {
        }

        public void LoadManifest()
        {
            // Reads the manifest from bundle.resource. If that file is absent, bundleManifest
            // stays unset.
            string manifestPath = VerConfig.PersistentDataPath + "/" + "bundle.resource";
            if (File.Exists(manifestPath))
            {
                AssetBundle manifestBundle = AssetBundle.CreateFromFile(manifestPath);
                bundleManifest = manifestBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
            }
        }

        /// <summary>
        /// On the first load of a name, every dependency bundle and the asset's own bundle gain one
        /// count, and a bundle is created from disk when it is new. Later loads raise only the
        /// asset count, so bundle counts grow once per cached asset, not once per call.
        /// </summary>
        public Object LoadRes(string name)
        {
            if (!resCache.ContainsKey(name))
            {
                string resFileName = name + ".resource";
                string[] dependencies = bundleManifest.GetAllDependencies(resFileName);
                for(int i=0;i<dependencies.Length;i++)
                {
                    if (!dependenciesCount.ContainsKey(dependencies[i]))
                    {
                        dependenciesCount.Add(dependencies[i], 1);
                        dependenciesBundle.Add(dependencies[i], CreateBundle(dependencies[i]));
                    }
                    else
                    {
                        dependenciesCount[dependencies[i]] = dependenciesCount[dependencies[i]]+1;
                    }
                }

                if (!dependenciesBundle.ContainsKey(resFileName))
                {
                    dependenciesCount.Add(resFileName, 1);
                    dependenciesBundle.Add(resFileName, CreateBundle(resFileName));
                }
                else
                {
                    dependenciesCount[resFileName] = dependenciesCount[resFileName]+1;
                }
                AssetBundle bundle = dependenciesBundle[resFileName];
                // Treats each bundle as holding one asset: the first listed asset name is loaded
                // by its last path segment.
                string[] assetName = bundle.GetAllAssetNames()[0].Split('/');
                string unityName = assetName[assetName.Length - 1];

                Object ob = bundle.LoadAsset(unityName);
                resCacheCount.Add(name, 1);
                resCache.Add(name, ob);
            }
            else
            {
                resCacheCount[name] = resCacheCount[name] + 1; 
            }

            return resCache[name];
        }

        /// <summary>
        /// Names that are not cached are ignored. When an asset's count reaches zero, its own
        /// bundle and each of its dependencies lose one count, and every bundle at zero or below is
        /// unloaded together with its objects. For example, two assets sharing a dependency give
        /// that bundle count 2, so unloading one asset leaves it at 1 and still loaded.
        /// </summary>
        public void UnloadRes(string name)
        {
            if (resCache.ContainsKey(name))
            {
                resCacheCount[name] = resCacheCount[name] - 1; 

                if (resCacheCount[name] == 0)
                {
                    resCache.Remove(name);
                    resCacheCount.Remove(name);

                    dependenciesCount[name + ".resource"] = dependenciesCount[name + ".resource"] - 1; 

                    string[] dependencies = bundleManifest.GetAllDependencies(name + ".resource");
                    for (int i = 0; i < dependencies.Length;i++ )
                    {
                        dependenciesCount[dependencies[i]] = dependenciesCount[dependencies[i]] - 1; 
                    }

                    List<string> waitUnloadAssetbundle = new List<string>();
                    foreach (string key in dependenciesCount.Keys)
                    {
                        if (dependenciesCount[key] <= 0)
                        {
                            waitUnloadAssetbundle.Add(key);
                        }
                    }
                    for (int i = 0; i < waitUnloadAssetbundle.Count;i++ )
                    {
                        dependenciesBundle[waitUnloadAssetbundle[i]].Unload(true);
                        dependenciesBundle.Remove(waitUnloadAssetbundle[i]);
                        dependenciesCount.Remove(waitUnloadAssetbundle[i]);
                    }
                }
            }
            
        }

        public void UnloadAllRes()
        {
            foreach (AssetBundle ab in dependenciesBundle.Values)
            {
                ab.Unload(true);
            }
            dependenciesBundle.Clear();
            dependenciesCount.Clear();
            resCache.Clear();
            resCacheCount.Clear();
        }


        /// <summary>
        /// The bundle path is the bare file name under the persistent data path, the same place
        /// downloads are saved.
        /// </summary>
        private AssetBundle CreateBundle(string filename)
        {
            string path = VerConfig.PersistentDataPath + "/" + filename;
            AssetBundle bundle = null;
            bundle = AssetBundle.CreateFromFile(path);

            return bundle;
        }
        /// <summary>
        /// Empty lifecycle hooks that AssetsMgr calls.
        /// </summary>
        public void Start()
        {
        }


        public void Update()
        {
        }

        public void OnGUI()
        {
        }

        public void OnDestroy()
        {

        }
    }
}
