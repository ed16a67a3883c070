/*
 * Checks the cloud-save packing. A data folder holding a nested file is zipped by
 * CompressionUtil.Compress, unpacked by Decompress into a new folder, and compared byte for byte.
 * A missing source folder must raise ZenneRexDataNotFoundException. Each test instance works under
 * its own temporary root, which Dispose removes.
 */
using System;
using System.IO;
using Xunit;
using ZenneRex.DataManager;

namespace valriren.Tests
{
    /// <summary>
    /// The cloud-save packing: a data folder zipped and unpacked again through CompressionUtil.
    /// </summary>
    public class CompressionTests : IDisposable
    {
        /// <summary>
        /// The Guid gives every test instance a root of its own, so tests do not see each other's
        /// files.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "valriren-compression-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The missing-folder test never creates the root, so Dispose deletes only when it
            // exists.
            if (Directory.Exists(m_root))
            {
                Directory.Delete(m_root, true);
            }
        }

        [Fact]
        public void FolderComesBackFromTheZip()
        {
            string data = Path.Combine(m_root, "Data");
            Directory.CreateDirectory(Path.Combine(data, "Levels"));
            File.WriteAllText(Path.Combine(data, "GlobalData.json"), "{\"diamond\":12}");
            byte[] saved = new byte[5000];
            // A fixed seed gives the same 5000 bytes on each run; arbitrary bytes check a binary
            // round trip, not only text.
            new Random(7).NextBytes(saved);
            File.WriteAllBytes(Path.Combine(data, "Levels", "History.dat"), saved);
            // Nothing here creates the Temp folder, so Compress must write into a folder that does
            // not yet exist.
            string zip = Path.Combine(m_root, "Temp", "UserData.dat");

            CompressionUtil.Compress(data, zip);
            string restored = Path.Combine(m_root, "Restored");
            CompressionUtil.Decompress(zip, restored);

            Assert.Equal("{\"diamond\":12}", File.ReadAllText(Path.Combine(restored, "GlobalData.json")));
            Assert.Equal(saved, File.ReadAllBytes(Path.Combine(restored, "Levels", "History.dat")));
        }

        [Fact]
        public void MissingFolderIsReportedAsNotFound()
        {
            Assert.Throws<ZenneRexDataNotFoundException>(() => CompressionUtil.Compress(Path.Combine(m_root, "none"), Path.Combine(m_root, "out.zip")));
        }
    }
}
