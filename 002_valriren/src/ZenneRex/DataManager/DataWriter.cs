/*
 * Base class for writing one named item. A subclass's OpenStream creates _innerStream, then
 * WriteBytes or WriteText writes to it, in plain form or encrypted through CryptoProcessor.
 * Dispose and the finalizer close the stream. Subclasses call Dispose and reset _disposed at the
 * start of OpenStream so an instance can be reused.
 */
using System;
using System.IO;
using System.Text;

namespace ZenneRex.DataManager
{
    //for derived class, in case dispose
    public abstract class DataWriter : IDisposable
    {
        protected bool _disposed;
        protected Stream _innerStream;
        protected bool _encrypted;

        /// <summary>
        /// The overwrite flag lets subclasses choose between truncating an existing item and
        /// refusing to replace it.
        /// </summary>
        public abstract Stream OpenStream(string name, bool overwrite);

        public DataWriter(bool encrypted)
        {
            _disposed = false;
            _innerStream = null;
            _encrypted = encrypted;
        }

        /// <summary>
        /// OpenStream must have succeeded first.
        /// </summary>
        public virtual void WriteBytes(byte[] data)
        {
            if (_innerStream == null)
            {
                throw new ZenneRexDataException("Stream isn't opened correctly");
            }

            if (_encrypted)
            {
                using (CryptoProcessor cryptoProcessor = new CryptoProcessor())
                {
                    cryptoProcessor.Encrypt(data, _innerStream);
                }
            }
            else
            {
                // Disposing the BinaryWriter flushes and closes _innerStream, so each OpenStream
                // allows one write call.
                using (BinaryWriter writer = new BinaryWriter(_innerStream))
                {
                    writer.Write(data);
                }
            }
        }

        public virtual void WriteText(string txt, System.Text.Encoding encoding)
        {
            // Goes through the virtual WriteBytes, so subclass overrides of WriteBytes also run
            // for text.
            byte[] bytes = encoding.GetBytes(txt);
            WriteBytes(bytes);
        }

        public virtual void Dispose()
        {
            _dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DataWriter()
        {
            _dispose(false);
        }

        protected virtual void _dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // free managed
                }

                // free unmanaged
                if (_innerStream != null)
                {
                    _innerStream.Close();
                    _innerStream = null;
                }
            }

            _disposed = true;
        }
    }
}
