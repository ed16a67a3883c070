/*
 * Drives the HTTP client from HttpClientFactory against loopback listeners bound to port 0, so the
 * system picks a free port each time. Background threads stand in for servers: they read the
 * request head one byte at a time up to the first blank line, then write a fixed raw reply.
 * OneShotServer also records the head and body, and a test reads them only after calling Dispose,
 * which joins that thread. The other tests run their own listener code to send a short body to
 * each retry, to leave connections unanswered, or to offer a port with nothing listening.
 */
using System;
using System.IO;
using IPAddress = System.Net.IPAddress;
using IPEndPoint = System.Net.IPEndPoint;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZenneRex.Net.Http;

namespace valriren.Tests
{
    /// <summary>
    /// The job "HTTP/TCP client" (003_ZenneRexNet): requests through HttpClientFactory against a
    /// listener on 127.0.0.1 that answers each connection with one canned reply.
    /// </summary>
    public class HttpClientTests
    {
        /// <summary>
        /// Accepts one connection, reads one request (head and Content-Length body) and writes the reply.
        /// </summary>
        private sealed class OneShotServer : IDisposable
        {
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Thread m_thread;
            /// <summary>
            /// Written on the server thread; read them after Dispose, whose Join waits up to 2 s
            /// for that thread.
            /// </summary>
            public string RequestHead;
            public string RequestBody;

            public OneShotServer(string reply)
            {
                // The listener starts before the thread so that a client connecting right after
                // the constructor is queued in the backlog until AcceptTcpClient takes it.
                m_listener.Start();
                m_thread = new Thread(() =>
                {
                    using (TcpClient client = m_listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        var head = new StringBuilder();
                        // Each byte becomes one char, so this reads an ASCII head; the loop stops
                        // at the first "\r\n\r\n".
                        while (!head.ToString().EndsWith("\r\n\r\n"))
                        {
                            head.Append((char)stream.ReadByte());
                        }
                        RequestHead = head.ToString();
                        int length = 0;
                        foreach (string line in RequestHead.Split("\r\n"))
                        {
                            // Header names are compared ignoring case, since the client writes
                            // them in lower case. Substring(15) skips the 15 characters of
                            // "Content-Length:", so "content-length: 15" gives 15; with no such
                            // header the length stays 0 and the body is empty.
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                length = int.Parse(line.Substring(15).Trim());
                            }
                        }
                        var body = new byte[length];
                        int read = 0;
                        // Read may return fewer bytes than asked for, so this loops until the
                        // whole body is in.
                        while (read < length)
                        {
                            read += stream.Read(body, read, length - read);
                        }
                        RequestBody = Encoding.UTF8.GetString(body);
                        byte[] bytes = Encoding.ASCII.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Flush();
                        // Keeps the connection open for 200 ms after the reply, before the using
                        // closes it.
                        Thread.Sleep(200);
                    }
                });
                // A background thread still blocked in AcceptTcpClient does not keep the test
                // process alive.
                m_thread.IsBackground = true;
                m_thread.Start();
            }

            public string Url(string path)
            {
                return "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + path;
            }

            public void Dispose()
            {
                m_thread.Join(2000);
                m_listener.Stop();
            }
        }

        [Fact]
        public void GetReadsStatusHeadersAndBody()
        {
            // Content-Length 5 covers exactly "hello"; X-Multi carries one comma-separated value
            // that GetMultipleValuesHeader splits into two.
            using (var server = new OneShotServer("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nX-Multi: a,b\r\nContent-Length: 5\r\n\r\nhello"))
            {
                IHttpClient client = HttpClientFactory.CreateClient();
                string url = server.Url("/res/index?v=2");
                IHttpRequest request = client.CreateRequest(HttpMethod.GET, url);
                request.SetHeader("Accept", "*/*");

                IHttpResponse response = client.SendRequest(request);

                Assert.Null(response.Exception);
                Assert.Equal(200, response.StatusCode);
                Assert.Equal("OK", response.ReasonPhrase);
                // The reply says "Content-Type", so this lookup shows that GetHeader ignores the
                // case of header names.
                Assert.Equal("text/plain", response.GetHeader("content-type"));
                Assert.Equal(new[] { "a", "b" }, response.GetMultipleValuesHeader("X-Multi"));
                Assert.Equal("hello", Encoding.ASCII.GetString(response.Payload));
                // Dispose is called here so the server thread has finished before RequestHead is
                // read; the using calls it again at the end, when Join returns at once.
                server.Dispose();
                Assert.StartsWith("GET /res/index?v=2 HTTP/1.1\r\n", server.RequestHead);
                Assert.Contains("host:" + new Uri(url).Authority + "\r\n", server.RequestHead);
                Assert.Contains("accept:*/*\r\n", server.RequestHead);
            }
        }

        /// <summary>
        /// The client tries a bad reply three times, so the listener answers each connection alike.
        /// </summary>
        [Fact]
        public void ABodyShorterThanItsContentLengthIsABadResponse()
        {
            // The reply promises 10 body bytes but sends only 5 before the connection closes, so
            // every attempt the client makes ends early.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var thread = new Thread(() =>
            {
                // If fewer than three connections arrive, Stop after the Join unblocks
                // AcceptTcpClient with a SocketException, and the catch ends the thread quietly.
                try
                {
                    for (int i = 0; i < 3; i++)
                    {
                        using (TcpClient connection = listener.AcceptTcpClient())
                        {
                            NetworkStream stream = connection.GetStream();
                            var head = new StringBuilder();
                            while (!head.ToString().EndsWith("\r\n\r\n"))
                            {
                                head.Append((char)stream.ReadByte());
                            }
                            byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 10\r\n\r\nhello");
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
            IHttpClient client = HttpClientFactory.CreateClient();
            IHttpRequest request = client.CreateRequest(HttpMethod.GET, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/res/index");
            // A 10 s send timeout leaves room for all the attempts to fail on the reply's format
            // rather than on time.
            request.SendTimeout = TimeSpan.FromSeconds(10);

            IHttpResponse response = client.SendRequest(request);

            thread.Join(2000);
            listener.Stop();
            Assert.NotNull(response.Exception);
            Assert.Equal(ErrorType.BadResponseFormat, response.Exception.Type);
        }

        [Fact]
        public void PostSendsPayloadAndReadsChunkedReply()
        {
            // Chunk sizes are hex: 4 gives {"re and B (11) gives t":0,"x":1}; the zero chunk ends
            // the body, so the decoded payload is {"ret":0,"x":1}.
            using (var server = new OneShotServer("HTTP/1.1 201 Created\r\nTransfer-Encoding: chunked\r\n\r\n4\r\n{\"re\r\nB\r\nt\":0,\"x\":1}\r\n0\r\n\r\n"))
            {
                IHttpClient client = HttpClientFactory.CreateClient(HttpVersion.V1_1);
                IHttpRequest request = client.CreateRequest(HttpMethod.POST, server.Url("/api/login"));
                // This 15-byte body reaches RequestBody only through the Content-Length header the
                // client sends with the payload.
                byte[] body = Encoding.UTF8.GetBytes("{\"token\":\"abc\"}");
                request.SetPayload(body);

                IHttpResponse response = client.SendRequest(request);

                Assert.Null(response.Exception);
                Assert.Equal(201, response.StatusCode);
                Assert.Equal("{\"ret\":0,\"x\":1}", Encoding.ASCII.GetString(response.Payload));
                server.Dispose();
                Assert.StartsWith("POST /api/login HTTP/1.1\r\n", server.RequestHead);
                Assert.Equal("{\"token\":\"abc\"}", server.RequestBody);
            }
        }

        [Fact]
        public void SendRequestAsyncCallsBackWithTheResponse()
        {
            using (var server = new OneShotServer("HTTP/1.1 404 Not Found\r\nContent-Length: 3\r\n\r\nnop"))
            {
                IHttpClient client = HttpClientFactory.CreateClient();
                IHttpRequest request = client.CreateRequest(HttpMethod.GET, server.Url("/missing"));
                // The callback's response must lead back to this request through OrignRequest,
                // which the UserState check proves.
                request.UserState = "state";
                var done = new ManualResetEventSlim();
                IHttpResponse got = null;

                client.SendRequestAsync(request, (response) =>
                {
                    got = response;
                    done.Set();
                });

                // Wait gives up after 10 s, so a callback that never fires fails the test instead
                // of hanging it; the 404 still comes with a null Exception.
                Assert.True(done.Wait(10000));
                Assert.Null(got.Exception);
                Assert.Equal(404, got.StatusCode);
                Assert.Equal("nop", Encoding.ASCII.GetString(got.Payload));
                Assert.Equal("state", got.OrignRequest.UserState);
            }
        }

        /// <summary>
        /// The listener takes the connections and never answers. Each request times out at once,
        /// so its connection is disposed while the send thread still runs; that thread then meets
        /// the closed connection (an exception on it would end the test process). The thread
        /// races the disposal: three requests are sent.
        /// </summary>
        [Fact]
        public void AnUnansweredRequestTimesOutAndTheProcessLivesOn()
        {
            // The listener never accepts, but the system completes connections into its backlog,
            // so the client connects and no reply ever comes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IHttpClient client = HttpClientFactory.CreateClient();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

            for (int i = 0; i < 3; i++)
            {
                IHttpRequest request = client.CreateRequest(HttpMethod.GET, url);
                // A zero timeout makes each send time out at once, while the connection is still
                // being used.
                request.SendTimeout = TimeSpan.Zero;
                Assert.Equal(ErrorType.Timeout, client.SendRequest(request).Exception.Type);
            }
            listener.Stop();
            // After the listener stops, this pause gives the send threads time to meet their
            // closed connections while this test is still running.
            Thread.Sleep(500);
        }

        /// <summary>
        /// The client keeps at most ten connections: the eleventh host takes a free one's place.
        /// </summary>
        [Fact]
        public void AnEleventhHostIsServedAfterTenOthers()
        {
            // Eleven listeners on eleven ports are eleven hosts, each answering a single
            // connection; the eleventh request can only succeed once the client has given up one
            // of its ten kept connections.
            var servers = new OneShotServer[11];
            for (int i = 0; i < servers.Length; i++)
            {
                servers[i] = new OneShotServer("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
            }
            IHttpClient client = HttpClientFactory.CreateClient();

            foreach (OneShotServer server in servers)
            {
                Assert.Equal(200, client.SendRequest(client.CreateRequest(HttpMethod.GET, server.Url("/"))).StatusCode);
                // Disposing joins the server thread, which has closed its end after replying.
                server.Dispose();
            }
        }

        [Fact]
        public void NonHttpUrlIsRefused()
        {
            IHttpClient client = HttpClientFactory.CreateClient();

            // A non-HTTP scheme is refused at once by CreateRequest with an exception, rather than
            // reported later in a response.
            HttpException e = Assert.Throws<HttpException>(() => client.CreateRequest(HttpMethod.GET, "ftp://127.0.0.1/file"));
            Assert.Equal(ErrorType.Exception, e.Type);
        }

        [Fact]
        public void RefusedConnectionGivesNetworkError()
        {
            // Binding and then stopping yields a port where nothing listens, so the connect is
            // refused; the client reports NetworkError and wraps the TcpException as
            // InnerException.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            IHttpClient client = HttpClientFactory.CreateClient();
            IHttpRequest request = client.CreateRequest(HttpMethod.GET, "http://127.0.0.1:" + port + "/");

            IHttpResponse response = client.SendRequest(request);

            Assert.NotNull(response.Exception);
            Assert.Equal(ErrorType.NetworkError, response.Exception.Type);
            Assert.IsType<ZenneRex.Net.Tcp.TcpException>(response.Exception.InnerException);
        }
    }
}
