/*
 * Opens files in the temporary folder for reading. Decryption and reads come from the base class.
 */
using System.IO;

namespace ZenneRex.DataManager
{ 
    public class TemporaryDataReader : DataReader
    {
        public TemporaryDataReader(bool encrypted) : base(encrypted)
        {

        }

        /// <summary>
        /// Names resolve under the temporary folder; a missing file throws
        /// ZenneRexDataNotFoundException.
        /// </summary>
        public override Stream OpenStream(string name)
        {
            Dispose();
            _disposed = false;
            // The path does not depend on the profile, so temporary files are shared by all
            // profiles.
            string path = DataManager.TemporaryDataPath + name;

            if (!File.Exists(path))
            {
                throw new ZenneRexDataNotFoundException(path + " doesn't exist");
            }

            _innerStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            return _innerStream;
        }
    }
}
