/*
 * Writes files into the current profile's data folder and records the time of each successful
 * write as the local data's last-modified time.
 */
using System;
using System.IO;

namespace ZenneRex.DataManager
{
    public class LocalDataWriter : DataWriter
    {
        public LocalDataWriter(bool encrypted) : base(encrypted)
        {

        }

        /// <summary>
        /// overwrite true maps to FileMode.Create, which truncates an existing file. false maps to
        /// CreateNew, which throws an IOException if the file exists. Missing parent folders are
        /// created, so names may contain subfolders.
        /// </summary>
        public override Stream OpenStream(string name, bool overwrite)
        {
            Dispose();
            _disposed = false;

            string path = DataManager.LocalDataPath + name;
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            _innerStream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);

            return _innerStream;
        }

        public override void WriteBytes(byte[] data)
        {
            // The time is set only after the base write returns, so a failed write leaves the
            // previous time in place.
            base.WriteBytes(data);
            DataManager.LocalDataLastModifiedTime = DateTime.UtcNow;
        }

        public override void WriteText(string txt, System.Text.Encoding encoding)
        {
            // The base WriteText calls this class's WriteBytes, so the time is stored twice. The
            // second store overwrites the first.
            base.WriteText(txt, encoding);
            DataManager.LocalDataLastModifiedTime = DateTime.UtcNow;
        }
    }
}
