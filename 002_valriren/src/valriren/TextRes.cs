/*
 * Wraps text files as AssetText objects that carry both their text and their raw bytes. TextRes
 * reads a named file from the persistent data path, and AssetsMgr also fills AssetText from Unity
 * TextAssets.
 */
using UnityEngine;
using System.IO;
using System;



namespace valriren
{
    public class AssetText : UnityEngine.Object
    {

        private string _text;
        private byte[] _bytes;

        public string text { get { return _text; } }
        public byte[] bytes { get { return _bytes; } }

        /// <summary>
        /// Reads the text first, then rewinds the underlying stream and copies the whole file as
        /// bytes, so the stream must support Length and Seek.
        /// </summary>
        public void Init(StreamReader _asset)
        {
            _text = _asset.ReadToEnd();
            _bytes = new byte[_asset.BaseStream.Length];
            _asset.BaseStream.Seek(0, SeekOrigin.Begin);
            _asset.BaseStream.Read(_bytes, 0, bytes.Length);
        }

        /// <summary>
        /// A null asset leaves text and bytes null.
        /// </summary>
        public void Init(TextAsset _asset)
        {
            if (_asset != null)
            {
                _text = _asset.text;
                _bytes = _asset.bytes;

            }
        }

    }

    public class TextRes
    {
        /// <summary>
        /// File.OpenText throws on a missing file. T must be AssetText or one of its base types;
        /// otherwise the as cast returns null.
        /// </summary>
        public T LoadRes<T>(string name) where T : UnityEngine.Object
        {
            string path = VerConfig.PersistentDataPath + "/" + name;
            StreamReader sr =  File.OpenText(path);
            AssetText at = new AssetText();
            at.Init(sr);
            sr.Close();
            return at as T;
        }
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
