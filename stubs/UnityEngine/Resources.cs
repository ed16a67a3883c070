// Stand-in for UnityEngine.Resources: loads the files of the Resources folder (set by EngineHost) as TextAssets, by path without extension,
// and the objects that a test made in code and placed at a path with EngineHost.AddResource, as prefabs; there are no other assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string s_Root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        internal static readonly Dictionary<string, Object> s_Placed = new Dictionary<string, Object>();

        /// <summary>The object placed at that path, else the file at that path (without extension) as a TextAsset, or null.</summary>
        public static Object Load(string path)
        {
            Object placed;
            if (s_Placed.TryGetValue(path, out placed))
            {
                return placed;
            }
            string dir = Path.Combine(s_Root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta", StringComparison.Ordinal))
                {
                    return new TextAsset(name, File.ReadAllBytes(file));
                }
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_IsDone = true;
            return op;
        }
    }
}
