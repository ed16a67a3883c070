/*
 * Base class for reading one named item. A subclass's OpenStream sets _innerStream, then ReadBytes
 * or ReadText consumes it, decrypting through CryptoProcessor when the reader was built as
 * encrypted. Dispose and the finalizer close the stream. Subclasses call Dispose and reset
 * _disposed at the start of OpenStream, so one instance can open several items in turn.
 */
using System;
using System.IO;

namespace ZenneRex.DataManager
{
    //for derived class, in case dispose
    public abstract class DataReader : IDisposable
    {
        protected bool _disposed;
        protected Stream _innerStream;
        protected bool _encrypted;
        public abstract Stream OpenStream(string name);

        public DataReader(bool encrypted)
        {
            _disposed = false;
            _innerStream = null;
            _encrypted = encrypted;
        }

        /// <summary>
        /// OpenStream must have succeeded first. The plain branch reads Length bytes, so the stream
        /// must be seekable. Disposing the BinaryReader also closes _innerStream, so each
        /// OpenStream allows a single read.
        /// </summary>
        public virtual byte[] ReadBytes()
        {
            if (_innerStream == null)
            {
                throw new ZenneRexDataException("Stream isn't opened correctly");
            }

            byte[] bytes = null;
            if(_encrypted)
            {
                using (CryptoProcessor cryptoProcessor = new CryptoProcessor())
                {
                    bytes = cryptoProcessor.Decrypt(_innerStream);
                }
            }
            else
            {
                using (BinaryReader reader = new BinaryReader(_innerStream))
                {
                    bytes = reader.ReadBytes((int)_innerStream.Length);
                }
            }

            return bytes;
        }

        public virtual string ReadText(System.Text.Encoding encoding)
        {
            byte[] bytes = ReadBytes();
            return encoding.GetString(bytes);
        }

        public virtual void Dispose()
        {
            _dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DataReader()
        {
            _dispose(false);
        }

        /// <summary>
        /// Only the stream is released. _disposed is set even on repeat calls, which are harmless
        /// because the stream is then null.
        /// </summary>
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
