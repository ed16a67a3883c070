/*
 * Reads items through AssetsMgr rather than the file system. The loaded text asset stands in for
 * the stream, so _innerStream stays null and the read methods return the asset's bytes or text
 * directly. Disposal unloads the asset through AssetsMgr.
 */
using System;
using System.IO;
using valriren;
using ZenneRex.EasyJson;

namespace ZenneRex.DataManager
{
    public class ResourceDataReader : DataReader
    {
        private AssetText _asset;

        public ResourceDataReader() : base(false)
        {
            _asset = null;
        }

        /// <summary>
        /// Unlike LocalDataReader.ReadJson, every failure is thrown, always as
        /// ZenneRexDataException; other errors are wrapped with the file name.
        /// </summary>
        public static T ReadJson<T>(string fileName, System.Text.Encoding encoding)
        {
            T t = default(T);

            try
            {
                DataReader reader = new ResourceDataReader();
                using (reader)
                {
                    reader.OpenStream(fileName);
                    string json = reader.ReadText(encoding);

                    t = EasyJson.EasyJson.ToObject<T>(json);
                    var jsonData = t as IDataValidate;
                    if (jsonData != null)
                    {
                        if (!jsonData.Validate())
                        {
                            throw new ZenneRexDataException(fileName + " contains invalid data");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (e is ZenneRexDataException)
                {
                    // Using "throw e" restarts the stack trace at this line.
                    throw e;
                }

                throw new ZenneRexDataException("Fail to read data from " + fileName, e);
            }

            return t;
        }

        public override Stream OpenStream(string name)
        {
            Dispose();
            _disposed = false;

            // The name is passed to AssetsMgr as given, with no folder prefix.
            _asset = AssetsMgr.Load<AssetText>(name);

            // Callers must not use the returned value. ReadBytes and ReadText work from _asset
            // instead.
            return null;//now, _asset has already been open stream
        }

        public override byte[] ReadBytes()
        {
            if (!_asset)
            {
                throw new ZenneRexDataException("Asset isn't loaded");
            }

            return _asset.bytes;
        }

        public override string ReadText(System.Text.Encoding encoding)
        {
            // The encoding argument is ignored, and the asset's own text is returned.
            if (!_asset)
            {
                throw new ZenneRexDataException("Asset isn't loaded");
            }

            return _asset.text;
        }

        protected override void _dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // free managed
                }

                // free unmanaged
                if (_asset)
                {
                    // The asset is released only if one is held.
                    AssetsMgr.UnloadAsset(_asset);
                    _asset = null;
                }
            }

            _disposed = true;
        }
    }
}
