/*
 * Writes files into the resources folder under the persistent data path, always unencrypted.
 * Subfolders are created as needed, and overwrite chooses between truncating and refusing an
 * existing file.
 */
using System.IO;
using valriren;
using ZenneRex;

namespace ZenneRex.DataManager
{
    public class ResourceDataWriter : DataWriter
    {
        public ResourceDataWriter() : base(false)
        {

        }
        
        /// <summary>
        /// These files sit under the persistent data path, not where AssetsMgr loads from, so
        /// ResourceDataReader is not shown reading them.
        /// </summary>
        public override Stream OpenStream(string name, bool overwrite)
        {
            Dispose();
            _disposed = false;

            string path = DataManager.ResourceDataPath + name;
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            _innerStream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);

            return _innerStream;
        }
    }
}
