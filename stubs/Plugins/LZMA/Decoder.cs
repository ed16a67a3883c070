// Stand-in for the 7-Zip LZMA SDK's decoder: hands the work to SharpCompress's LZMA stream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Reads raw LZMA data (no header) through SharpCompress's <see cref="LzmaStream"/>.
    /// </summary>
    public class Decoder
    {
        private byte[] m_Properties;

        public void SetDecoderProperties(byte[] properties)
        {
            m_Properties = properties;
        }

        /// <summary>
        /// Decodes inStream into outStream: outSize bytes, or up to the end marker when outSize is -1.
        /// Like the SDK's decoder it does not use inSize, and it leaves both streams open.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long written = 0;
            LzmaStream lzma = new LzmaStream(m_Properties, inStream, -1, outSize);
            byte[] buffer = new byte[4096];
            int length;
            while ((length = lzma.Read(buffer, 0, buffer.Length)) > 0)
            {
                outStream.Write(buffer, 0, length);
                written += length;
            }
            if (progress != null)
            {
                progress.SetProgress(inSize, written);
            }
        }
    }
}
