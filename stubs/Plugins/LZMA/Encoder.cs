// Stand-in for the 7-Zip LZMA SDK's encoder: hands the work to SharpCompress's LZMA stream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Writes raw LZMA data (no header) through SharpCompress's <see cref="LzmaStream"/>. SharpCompress
    /// takes the dictionary size, the number of fast bytes and the end marker; it keeps pb=2, lc=3,
    /// lp=0 and the bt4 match finder, so the other properties are not passed on.
    /// </summary>
    public class Encoder
    {
        private int m_DictionarySize = 1 << 22;
        private int m_NumFastBytes = 32;
        private bool m_EndMarker;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize:
                        m_DictionarySize = (int)properties[i];
                        break;
                    case CoderPropID.NumFastBytes:
                        m_NumFastBytes = (int)properties[i];
                        break;
                    case CoderPropID.EndMarker:
                        m_EndMarker = (bool)properties[i];
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the five property bytes that the decoder reads back with SetDecoderProperties.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream lzma = new LzmaStream(CreateProperties(), false, new MemoryStream()))
            {
                outStream.Write(lzma.Properties, 0, 5);
            }
        }

        /// <summary>
        /// Compresses inStream from its position to its end into outStream; the sizes are not used.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long start = outStream.Position;
            long read = 0;
            using (LzmaStream lzma = new LzmaStream(CreateProperties(), false, outStream))
            {
                byte[] buffer = new byte[4096];
                int length;
                while ((length = inStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lzma.Write(buffer, 0, length);
                    read += length;
                }
            }
            if (progress != null)
            {
                progress.SetProgress(read, outStream.Position - start);
            }
        }

        private LzmaEncoderProperties CreateProperties()
        {
            return new LzmaEncoderProperties(m_EndMarker, m_DictionarySize, m_NumFastBytes);
        }
    }
}
