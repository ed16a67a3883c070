// Stand-in for the update server http://res.example: an HTTP proxy endpoint on 127.0.0.1 (the game
// reaches it through the HTTP_PROXY setting) that answers GameConfig.zennerex, resindex.zennerex
// and the files that the index lists.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using valriren;
using ZenneRex.EasyJson;

namespace GameServerStandIn
{
    public class ResServer
    {
        public const string Host = "res.example";

        private readonly TcpListener _listener;
        private readonly string _version;
        private readonly string _folder;

        /// <summary>
        /// Serves version as the game's version, and the files of folder (none when it is null).
        /// </summary>
        public ResServer(int port, string version, string folder)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _version = version;
            _folder = folder;
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private async Task Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // Stop closes the listener.
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        /// <summary>
        /// One GET in the proxy form (GET http://res.example/k9/&lt;platform&gt;/&lt;file&gt;), answered
        /// whole (a Range is not honoured), then the connection closes.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = reader.ReadLine().Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                Uri uri;
                byte[] body = null;
                if (requestLine[0] == "GET" && Uri.TryCreate(requestLine[1], UriKind.Absolute, out uri) && uri.Host == Host)
                {
                    body = Answer(uri.AbsolutePath.Split('/'));
                }

                string head = body != null
                    ? "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n"
                    : "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head + "Connection: close\r\n\r\n");
                stream.Write(headBytes, 0, headBytes.Length);
                if (body != null)
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }

        /// <summary>
        /// The path /k9/&lt;platform&gt;/&lt;name&gt;: the server config, whose res is that same folder;
        /// the index of the files (the folder's own resindex.zennerex when it has one, which may list
        /// compressed files); or one of the files. Null for anything else.
        /// </summary>
        private byte[] Answer(string[] path)
        {
            if (path.Length != 4 || path[1] != "k9")
            {
                return null;
            }
            string name = path[3];
            if (name == "GameConfig.zennerex")
            {
                var config = new ServerConfigInfo
                {
                    version = _version,
                    build = _version,
                    type = string.Empty,
                    channel = string.Empty,
                    res = "http://" + Host + "/k9/" + path[2],
                    package = string.Empty,
                };
                return Encoding.UTF8.GetBytes(EasyJson.ToJson(config));
            }
            if (name == "resindex.zennerex" && (_folder == null || !File.Exists(Path.Combine(_folder, name))))
            {
                return Encoding.UTF8.GetBytes(Index());
            }
            string file = _folder != null ? Path.Combine(_folder, name) : null;
            return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// One line per file of the folder, file:md5:size:compress:hashcheck:compressMd5, none
        /// compressed, each checked against its hash on disk.
        /// </summary>
        private string Index()
        {
            if (_folder == null)
            {
                return string.Empty;
            }
            var index = new StringBuilder();
            foreach (string file in Directory.GetFiles(_folder))
            {
                byte[] bytes = File.ReadAllBytes(file);
                index.Append(Path.GetFileName(file)).Append(':')
                    .Append(Convert.ToHexStringLower(MD5.HashData(bytes))).Append(':')
                    .Append(bytes.Length).Append(":0:1:\n");
            }
            return index.ToString();
        }
    }
}
