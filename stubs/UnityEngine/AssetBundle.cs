// Stand-in for UnityEngine.AssetBundle and AssetBundleManifest: a bundle file can be opened but its Unity-packed assets cannot be read here, so it holds none.
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>A bundle for an existing file, null for a missing one.</summary>
        public static AssetBundle CreateFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return null;
        }

        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName)
        {
            return new string[0];
        }
    }
}
