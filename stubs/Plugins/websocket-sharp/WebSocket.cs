// Stand-in for websocket-sharp's client WebSocket, as the build that the SDK was made with has it (ReadyState starts at
// New, Pong is public): RFC 6455 over a TcpClient (SslStream for wss). As in websocket-sharp, connecting, sending and
// closing run on other threads, and the events are raised there.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebSocketSharp
{
    public class WebSocket
    {
        private const byte OpText = 0x1;
        private const byte OpBinary = 0x2;
        private const byte OpClose = 0x8;
        private const byte OpPing = 0x9;
        private const byte OpPong = 0xA;
        private const ushort Abnormal = 1006;
        private const int CloseWaitMilliseconds = 5000;

        private readonly object m_writeLock = new object();
        private readonly object m_sendLock = new object();
        private Task m_sendChain = Task.CompletedTask;
        private volatile WebSocketState m_state = WebSocketState.New;
        private string m_authorization;
        private TcpClient m_tcp;
        private Stream m_stream;
        private ManualResetEvent m_closed;
        private ushort m_closeCode;
        private string m_closeReason;

        public WebSocket(string url)
        {
            Url = new Uri(url);
        }

        public event EventHandler OnOpen;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<CloseEventArgs> OnClose;
        public event EventHandler<ErrorEventArgs> OnError;

        public Uri Url { get; private set; }

        public WebSocketState ReadyState
        {
            get { return m_state; }
        }

        /// <summary>
        /// With preAuth the credentials go with the opening handshake as HTTP Basic authorization.
        /// </summary>
        public void SetCredentials(string username, string password, bool preAuth)
        {
            // Unlike websocket-sharp, which keeps the credentials and sends them in answer to a
            // 401 challenge (Basic or Digest), this stub drops them when preAuth is false, so only
            // the preemptive Basic header is ever sent.
            m_authorization = preAuth ? Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)) : null;
        }

        public void ConnectAsync()
        {
            if (m_state == WebSocketState.Connecting || m_state == WebSocketState.Open)
            {
                return;
            }
            m_state = WebSocketState.Connecting;
            new Thread(Run) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends the text as one frame; completed gets false if the socket is not open or the send fails. Sends go out in
        /// the order they were asked for.
        /// </summary>
        public void SendAsync(string data, Action<bool> completed)
        {
            byte[] payload = Encoding.UTF8.GetBytes(data);
            lock (m_sendLock)
            {
                m_sendChain = m_sendChain.ContinueWith(previous =>
                {
                    // websocket-sharp splits data longer than 1016 bytes into fragments, but here
                    // each payload goes out as a single frame, however long.
                    bool sent = m_state == WebSocketState.Open && TryWriteFrame(OpText, payload);
                    if (completed != null)
                    {
                        completed(sent);
                    }
                }, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Starts the closing handshake; OnClose follows when the server answers (or after a wait, if it does not).
        /// </summary>
        public void CloseAsync(ushort code, string reason)
        {
            if (m_state != WebSocketState.Open)
            {
                return;
            }
            m_state = WebSocketState.Closing;
            m_closeCode = code;
            m_closeReason = reason;
            ThreadPool.QueueUserWorkItem(state =>
            {
                TryWriteFrame(OpClose, ClosePayload(code, reason));
                if (!m_closed.WaitOne(CloseWaitMilliseconds))
                {
                    m_tcp.Close();
                }
            });
        }

        /// <summary>
        /// Sends an unsolicited pong frame, which keeps the connection active and asks for no reply.
        /// </summary>
        public void Pong()
        {
            if (m_state == WebSocketState.Open)
            {
                TryWriteFrame(OpPong, new byte[0]);
            }
        }

        private void Run()
        {
            try
            {
                Handshake();
            }
            catch (Exception ex)
            {
                Fail(ex);
                return;
            }

            m_closed = new ManualResetEvent(false);
            m_state = WebSocketState.Open;
            Raise(OnOpen, EventArgs.Empty);
            try
            {
                Receive();
            }
            catch (Exception ex)
            {
                if (m_state == WebSocketState.Closing)
                {
                    Closed(m_closeCode, m_closeReason);
                }
                else
                {
                    Fail(ex);
                }
            }
        }

        private void Handshake()
        {
            m_tcp = new TcpClient();
            bool secure = Url.Scheme == "wss";
            m_tcp.Connect(Url.Host, Url.IsDefaultPort ? (secure ? 443 : 80) : Url.Port);
            m_stream = m_tcp.GetStream();
            if (secure)
            {
                var ssl = new SslStream(m_stream);
                ssl.AuthenticateAsClient(Url.Host);
                m_stream = ssl;
            }

            var request = new StringBuilder();
            request.Append("GET ").Append(Url.PathAndQuery).Append(" HTTP/1.1\r\n");
            request.Append("Host: ").Append(Url.Authority).Append("\r\n");
            request.Append("Upgrade: websocket\r\nConnection: Upgrade\r\n");
            request.Append("Sec-WebSocket-Key: ").Append(Convert.ToBase64String(RandomNumberGenerator.GetBytes(16))).Append("\r\n");
            request.Append("Sec-WebSocket-Version: 13\r\n");
            if (m_authorization != null)
            {
                request.Append("Authorization: Basic ").Append(m_authorization).Append("\r\n");
            }
            request.Append("\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
            m_stream.Write(bytes, 0, bytes.Length);

            var response = new StringBuilder();
            while (!response.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                int b = m_stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException("The server closed the connection during the handshake.");
                }
                response.Append((char)b);
            }
            // Only the status line is checked for 101. websocket-sharp also checks the
            // Sec-WebSocket-Accept header against the key it sent, and this stub never reads that
            // header.
            string status = response.ToString().Split("\r\n")[0];
            if (!status.Contains(" 101 "))
            {
                throw new IOException("The handshake was refused: " + status);
            }
        }

        private void Receive()
        {
            var message = new MemoryStream();
            while (true)
            {
                byte[] head = ReadBytes(2);
                bool fin = (head[0] & 0x80) != 0;
                int opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                if (length == 126)
                {
                    byte[] b = ReadBytes(2);
                    length = (b[0] << 8) | b[1];
                }
                else if (length == 127)
                {
                    byte[] b = ReadBytes(8);
                    length = 0;
                    for (int i = 0; i < 8; ++i)
                    {
                        length = (length << 8) | b[i];
                    }
                }
                // A masked frame from the server is unmasked and accepted here. websocket-sharp
                // treats server-side masking as a protocol error and closes the connection.
                byte[] mask = (head[1] & 0x80) != 0 ? ReadBytes(4) : null;
                byte[] payload = ReadBytes((int)length);
                if (mask != null)
                {
                    for (int i = 0; i < payload.Length; ++i)
                    {
                        payload[i] ^= mask[i % 4];
                    }
                }

                if (opcode == OpClose)
                {
                    ushort code = payload.Length >= 2 ? (ushort)((payload[0] << 8) | payload[1]) : (ushort)1005;
                    string reason = payload.Length > 2 ? Encoding.UTF8.GetString(payload, 2, payload.Length - 2) : string.Empty;
                    if (m_state != WebSocketState.Closing)
                    {
                        m_state = WebSocketState.Closing;
                        TryWriteFrame(OpClose, ClosePayload(code, string.Empty));
                    }
                    Closed(code, reason);
                    return;
                }
                if (opcode == OpPing)
                {
                    TryWriteFrame(OpPong, payload);
                }
                else if (opcode == OpText || opcode == OpBinary || opcode == 0)
                {
                    message.Write(payload, 0, payload.Length);
                    if (fin)
                    {
                        // Binary frames are decoded as UTF-8 and delivered as text too.
                        // websocket-sharp keeps their bytes in RawData and marks the message as
                        // binary.
                        string data = Encoding.UTF8.GetString(message.ToArray());
                        message.SetLength(0);
                        Raise(OnMessage, new MessageEventArgs(data));
                    }
                }
            }
        }

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            m_stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        private static byte[] ClosePayload(ushort code, string reason)
        {
            byte[] text = Encoding.UTF8.GetBytes(reason ?? string.Empty);
            var payload = new byte[2 + text.Length];
            payload[0] = (byte)(code >> 8);
            payload[1] = (byte)code;
            Array.Copy(text, 0, payload, 2, text.Length);
            return payload;
        }

        /// <summary>
        /// Writes one masked frame, as a client must; false if the connection is gone.
        /// </summary>
        private bool TryWriteFrame(byte opcode, byte[] payload)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)(0x80 | payload.Length));
            }
            else if (payload.Length <= ushort.MaxValue)
            {
                frame.WriteByte(0x80 | 126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(0x80 | 127);
                for (int shift = 56; shift >= 0; shift -= 8)
                {
                    frame.WriteByte((byte)((long)payload.Length >> shift));
                }
            }
            byte[] mask = RandomNumberGenerator.GetBytes(4);
            frame.Write(mask, 0, 4);
            for (int i = 0; i < payload.Length; ++i)
            {
                frame.WriteByte((byte)(payload[i] ^ mask[i % 4]));
            }

            try
            {
                lock (m_writeLock)
                {
                    m_stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Raise(OnError, new ErrorEventArgs(ex.Message, ex));
                return false;
            }
        }

        private void Fail(Exception ex)
        {
            Raise(OnError, new ErrorEventArgs(ex.Message, ex));
            Closed(Abnormal, ex.Message);
        }

        private void Closed(ushort code, string reason)
        {
            m_state = WebSocketState.Closed;
            if (m_tcp != null)
            {
                m_tcp.Close();
            }
            if (m_closed != null)
            {
                m_closed.Set();
            }
            Raise(OnClose, new CloseEventArgs(code, reason));
        }

        /// <summary>
        /// A handler's exception is reported through OnError, as websocket-sharp does, and the socket carries on.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, args);
            }
            catch (Exception ex)
            {
                if (!ReferenceEquals(handler, OnError))
                {
                    Raise(OnError, new ErrorEventArgs("An exception has occurred during an event.", ex));
                }
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                try
                {
                    handler(this, args);
                }
                catch (Exception ex)
                {
                    Raise(OnError, new ErrorEventArgs("An exception has occurred during OnOpen.", ex));
                }
            }
        }
    }
}
