// Stand-in for the game server: takes the WebSocket login (the token as Basic credentials) and the
// HTTP POST /api/login, answers every game command with ret 0 and the fields of its response
// class, and keeps one player in memory, made at the first login and handed back at each login.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using valriren.GameServer.Models;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;

namespace GameServerStandIn
{
    public class StandInServer
    {
        public const string WebSocketPath = "/ws";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Type> _responseTypes = FindResponseTypes();
        private readonly object _lock = new object();
        private Player _player;

        public StandInServer(int port)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Stop closes the listener.
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            if (context.Request.IsWebSocketRequest && context.Request.Url.AbsolutePath == WebSocketPath)
            {
                await ServeWebSocket(context);
            }
            else if (context.Request.HttpMethod == "POST")
            {
                OnPost(context);
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>
        /// The player that each login hands back.
        /// </summary>
        public Player Player
        {
            get { return Login(); }
        }

        /// <summary>
        /// The player, made at the first login.
        /// </summary>
        private Player Login()
        {
            lock (_lock)
            {
                if (_player == null)
                {
                    _player = NewPlayer();
                }
                return _player;
            }
        }

        private static Player NewPlayer()
        {
            return new Player
            {
                id = Guid.NewGuid().ToString("N"),
                name = "Player",
                level = 1,
                resources = new List<int> { 0, 0, 0, 0 },
                nextInvasion = DateTime.UtcNow,
                teamLeaders = new List<TeamLeader>(),
                units = new List<UnitInfo>(),
                opponents = new List<Opponent>(),
                levels = new Levels { normal = new List<NormalLevel>(), invasions = new List<InvasionLevel>() },
                bases = new List<Base> { NewMainBase() },
                lands = new List<Land>(),
                playerSkills = new List<PlayerSkillInfo>(),
                traps = new List<TrapInfo>(),
                playerSetting = new PlayerSetting(),
                attackMessage = new List<AttackMessage>(),
                defenceMessage = new List<DefenceMessage>(),
            };
        }

        /// <summary>
        /// The main base of a new player: the command center, which stores every resource, and a
        /// crystal smelter (the game keeps its production per resource from the smelters).
        /// </summary>
        private static Base NewMainBase()
        {
            DateTime now = DateTime.UtcNow;
            return new Base
            {
                baseId = valriren.SiegeConfig.MainBaseId,
                buildings = new List<Building>
                {
                    new Building { id = (int)UnitIDEnum.US_CommandCenter, x = 20, y = 20, level = 1, buildStartAt = now, lastCollect = now, storages = new List<int> { 0, 0, 0, 0 } },
                    new Building { id = (int)UnitIDEnum.US_CrystalSmelter, x = 26, y = 20, level = 1, buildStartAt = now, lastCollect = now },
                },
                ruins = new List<Ruin>(),
                teams = new List<OutpostTeam>(),
            };
        }

        /// <summary>
        /// The command name of every GameCommand class in the game, with its response class.
        /// </summary>
        private static Dictionary<string, Type> FindResponseTypes()
        {
            var result = new Dictionary<string, Type>();
            foreach (Type type in typeof(Player).Assembly.GetTypes())
            {
                if (type.IsAbstract || !IsGameCommand(type))
                {
                    continue;
                }
                // The generic commands (09-16.GetDefense<T>, ...) carry any data: close them with object.
                Type command = type.IsGenericTypeDefinition ? type.MakeGenericType(typeof(object)) : type;
                object instance = Activator.CreateInstance(command, true);
                var name = (string)command.GetProperty("CommandName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);
                Type t = command.BaseType;
                while (!t.IsGenericType || t.GetGenericTypeDefinition() != typeof(GameCommand<>))
                {
                    t = t.BaseType;
                }
                result[name] = t.GetGenericArguments()[0];
            }
            return result;
        }

        private static bool IsGameCommand(Type type)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GameCommand<>))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ret 0 and the response's fields: lists empty, times now, the player where a Player is
        /// asked for, the rest left at their defaults. Null for a command the game does not have.
        /// </summary>
        private object Answer(string command)
        {
            Type responseType;
            if (!_responseTypes.TryGetValue(command, out responseType))
            {
                return null;
            }
            object response = Activator.CreateInstance(responseType);
            foreach (PropertyInfo property in responseType.GetProperties())
            {
                Type type = property.PropertyType;
                if (property.SetMethod == null)
                {
                    continue;
                }
                if (type == typeof(Player))
                {
                    property.SetValue(response, Login());
                }
                else if (type == typeof(DateTime))
                {
                    property.SetValue(response, DateTime.UtcNow);
                }
                else if (type.IsArray)
                {
                    property.SetValue(response, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (typeof(IList).IsAssignableFrom(type))
                {
                    property.SetValue(response, Activator.CreateInstance(type));
                }
            }
            return response;
        }

        private static GameServerError UnknownCommand(string command)
        {
            return new GameServerError { ret = 2, type = "BadRequest", message = "Unknown command: " + command };
        }

        /// <summary>
        /// HTTP mode: POST /api/login and POST /api/game/&lt;command&gt;, each answered in the envelope
        /// {code, error, data}.
        /// </summary>
        private void OnPost(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            object reply;
            if (path == "/api/login")
            {
                Player player = Login();
                reply = new
                {
                    code = 200,
                    error = (object)null,
                    data = new { session = Guid.NewGuid().ToString("N"), name = player.name, playerState = (int)PlayerState.Online, playerData = player },
                };
            }
            else if (path.StartsWith("/api/game/"))
            {
                string command = path.Substring("/api/game/".Length);
                object response = Answer(command);
                reply = response != null
                    ? (object)new { code = 200, error = (object)null, data = response }
                    : new { code = 400, error = UnknownCommand(command), data = (object)null };
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(EasyJson.ToJson(reply));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// WebSocket mode: the Login frame when the connection opens, a Response frame for each
        /// command frame, until the client closes.
        /// </summary>
        private async Task ServeWebSocket(HttpListenerContext context)
        {
            string token = ReadToken(context.Request.Headers["Authorization"]);
            WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            if (string.IsNullOrEmpty(token))
            {
                // A refused login is a close: the client runs no callback for authenticated=false.
                await socket.CloseAsync((WebSocketCloseStatus)4001, "No token", CancellationToken.None);
                return;
            }

            Player player = Login();
            await Send(socket, new
            {
                type = (int)ServerMessageTypes.Login,
                data = new { authenticated = true, sessionId = Guid.NewGuid().ToString("N"), playerName = player.name, playerState = (int)PlayerState.Online, playerData = player },
            });

            var buffer = new byte[8192];
            var message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult result;
                try
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                }
                catch (WebSocketException)
                {
                    return;
                }
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(result.CloseStatus.Value, result.CloseStatusDescription, CancellationToken.None);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                {
                    continue;
                }

                EasyJsonData frame = EasyJsonData.Load(Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
                string command = frame["command"].Data;
                int requestId = int.Parse(frame["requestId"].Data);
                object response = Answer(command);
                await Send(socket, new
                {
                    type = (int)ServerMessageTypes.Response,
                    data = new { requestId = requestId, error = response == null ? UnknownCommand(command) : null, data = response },
                });
            }
        }

        private static Task Send(WebSocket socket, object frame)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(EasyJson.ToJson(frame));
            return socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// The password of "Authorization: Basic base64(user:password)".
        /// </summary>
        private static string ReadToken(string authorization)
        {
            const string scheme = "Basic ";
            if (authorization == null || !authorization.StartsWith(scheme))
            {
                return null;
            }
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(scheme.Length)));
            int colon = credentials.IndexOf(':');
            return colon < 0 ? null : credentials.Substring(colon + 1);
        }
    }
}
