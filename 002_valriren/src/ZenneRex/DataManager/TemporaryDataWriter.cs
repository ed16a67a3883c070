/*
 * Creates files in the temporary folder. Unlike local writes, these do not update the
 * last-modified time.
 */
using System.IO;

namespace ZenneRex.DataManager
{
    public class TemporaryDataWriter : DataWriter
    {
        public TemporaryDataWriter(bool encrypted) : base(encrypted)
        {

        }

        public override Stream OpenStream(string name, bool overwrite)
        {
            Dispose();
            _disposed = false;

            string path = DataManager.TemporaryDataPath + name;
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // Create truncates an existing file, and CreateNew throws an IOException if the file
            // exists.
            _innerStream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
            return _innerStream;
        }
    }
}
