using System;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;

namespace ZenneRex.Net.Tcp
{
    /// <summary>
    /// Low level TCP client
    /// </summary>
    public class TcpClient : IDisposable
    {
        /// <summary>
        /// 2k
        /// </summary>
        private static readonly int __DEFAULT_SEND_BUF_SIZE = 2048;

        /// <summary>
        /// 2k
        /// </summary>
        private static readonly int __DEFAULT_RECEIVE_BUF_SIZE = 2048;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="destHost">Destination host name or address</param>
        /// <param name="destPort">Destination TCP port</param>
        public TcpClient(string destHost, int destPort)
        {
            _destHost = destHost;
            _destPort = destPort;
            _disposed = false;

            _client = null;
            _stream = null;

            // 2048 bytes each; they are applied to the socket in Connect, so changes must come
            // before connecting.
            SendBufferSize = __DEFAULT_SEND_BUF_SIZE;
            ReceiveBufferSize = __DEFAULT_RECEIVE_BUF_SIZE;
        }


        /// <summary>
        /// Set or get send buffer size
        /// </summary>
        public int SendBufferSize { get; set; }
        /// <summary>
        /// Set or get receive buffer size
        /// </summary>
        public int ReceiveBufferSize { get; set; }

        /// <summary>
        /// Connect to specific host and port, if connection has been established and isn't closed, this method
        /// won't re-connect, call Disconnect() method before call this method to create a new connection
        /// </summary>
        public void Connect() {
		try {
				// A connected socket is reused. A disconnected one is disposed, which also drops
				// the cached stream.
				if (_client != null) {
					if (_client.Connected) {
						return;
					} else {
						Dispose();
					}
				}
				
				_client = new System.Net.Sockets.TcpClient();
				_client.SendBufferSize = SendBufferSize;
				_client.ReceiveBufferSize = ReceiveBufferSize;
				
				_client.NoDelay = true;
				// Dispose above sets _disposed, so it must be cleared or the new socket would
				// never be closed.
				_disposed = false;
				_client.Connect(_destHost, _destPort);
			} catch (SocketException e) {
				// Only SocketException is wrapped; other exceptions pass through unchanged.
				throw new TcpException(string.Format("Fail to connect {0}:{1}", _destHost, _destPort), e);
			}
	    }

        /// <summary>
        /// Get tcp communication stream base on SSL
        /// </summary>
        /// <param name="callback">Callback for checking remote certificate</param>
        /// <returns></returns>
        public Stream GetSecurityStream(RemoteCertificateValidationCallback callback) 
		{
    		try 
			{
				// An existing SslStream is reused, so the handshake runs once per socket; a cached
				// plain stream is replaced.
				if (!(_stream is SslStream)) 
				{
					SslStream stream = new SslStream(_client.GetStream(), false, callback);
					// _destHost is the server name checked against the certificate.
					stream.AuthenticateAsClient(_destHost);
					_stream = stream;
				}
				return _stream;	
			} 
    		catch (SocketException e) {
				throw new TcpException("Fail to get security stream", e);
			}
	    }

        /// <summary>
        /// Get simple tcp communication stream
        /// </summary>
        /// <returns></returns>
        public Stream GetStream() {
                try {
                    // The cached stream is reused until Dispose clears it.
                    if (_stream == null) {
					    _stream = _client.GetStream();
				    }
				    return _stream;
			    } catch (SocketException e) {
				    throw new TcpException("Fail to get stream", e);
			    }
	    }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            _dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TcpClient()
        {
            _dispose(false);
        }
        
        /// <summary>
        /// Private methods
        /// </summary>
        private void _dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Both references are cleared so that Connect and the stream getters start fresh.
                if (_client != null)
                {
                    _client.Close();
                    _client = null;
                }
                if (_stream != null)
                {
                    _stream.Close();
                    _stream = null;
                }
            }
            // Set on the finalizer path as well.
            _disposed = true;
        }

        /// <summary>
        /// Private members
        /// </summary>
        private System.Net.Sockets.TcpClient _client;
        private Stream _stream;
        private string _destHost;
        private int _destPort;
        private bool _disposed; 
    }
}
