// Stand-in for the game server: takes the WebSocket login (the token as Basic credentials) and the
// HTTP POST /api/login, and keeps one player in memory per login token, made at the token's first
// login (its id is the token's account name) and handed back at each login. Answers every game
// command with ret 0 and the fields of its response class; the commands that ask for another player
// (opponent lists, a new opponent for a land, scouting, raiding, visiting, a defence) are answered
// from the other players kept, or with an error where there is no such player; the leaderboard
// lists the players kept; Player.SaveSetting keeps the setting in the player. The replay records
// (/record/*) are served by RecordStore.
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
using valriren.GameServer;
using valriren.GameServer.Models;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;
using Opponent = valriren.GameServer.Models.Opponent;

namespace GameServerStandIn
{
    public class StandInServer
    {
        public const string WebSocketPath = "/ws";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Type> _responseTypes = FindResponseTypes();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> _sessions = new Dictionary<string, Player>();
        private readonly RecordStore _records;
        private Player _first;

        /// <summary>
        /// resources: the game's Resources folder, whose Config/ReplayConfig.json gives the Basic
        /// credentials of the replay records.
        /// </summary>
        public StandInServer(int port, string resources)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _records = new RecordStore(Path.Combine(resources, "Config", "ReplayConfig.json"));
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
            else if (context.Request.Url.AbsolutePath.StartsWith("/record/"))
            {
                _records.Serve(context);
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
        /// The player of the first token that logs in (made now if none has yet; that token then
        /// takes it).
        /// </summary>
        public Player Player
        {
            get
            {
                lock (_lock)
                {
                    return _first ?? (_first = NewPlayer(1));
                }
            }
        }

        /// <summary>
        /// The token's player, made at the token's first login.
        /// </summary>
        private Player Login(string token)
        {
            lock (_lock)
            {
                Player player;
                if (!_players.TryGetValue(token, out player))
                {
                    player = _players.Count == 0 ? Player : NewPlayer(_players.Count + 1);
                    player.id = AccountName(token);
                    _players[token] = player;
                }
                return player;
            }
        }

        /// <summary>
        /// The account name of a token "base64(name:secret)", which is the player's id; the token
        /// itself when it is not of that form.
        /// </summary>
        private static string AccountName(string token)
        {
            try
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(token));
                int colon = credentials.IndexOf(':');
                if (colon > 0)
                {
                    return credentials.Substring(0, colon);
                }
            }
            catch (FormatException)
            {
            }
            return token;
        }

        private static Player NewPlayer(int number)
        {
            return new Player
            {
                id = Guid.NewGuid().ToString("N"),
                name = number == 1 ? "Player" : "Player" + number,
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
        /// ret 0 and the response's fields: lists empty, times now, the asking player where a
        /// Player is asked for, the rest left at their defaults, then what the command asks for
        /// (Fill). An error for a command the game does not have.
        /// </summary>
        private object Answer(string command, Player player, EasyJsonData data)
        {
            Type responseType;
            if (!_responseTypes.TryGetValue(command, out responseType))
            {
                return Error("Unknown command: " + command);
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
                    property.SetValue(response, player);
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
            lock (_lock)
            {
                return Fill(command, player, EasyJson.ToObject<Request>(data) ?? new Request(), response);
            }
        }

        /// <summary>
        /// The request fields that Fill reads.
        /// </summary>
        private class Request
        {
            public int landId { get; set; }
            public string playerId { get; set; }
            public PlayerSetting setting { get; set; }
        }

        /// <summary>
        /// The other players for the opponent lists, a land's new opponent, scouting (the player
        /// on the asking player's land), raiding and visiting (by player id) and the asking
        /// player's own defence; all players for the leaderboard; the setting kept. An error where
        /// there is no such player.
        /// </summary>
        private object Fill(string command, Player player, Request request, object response)
        {
            Land land = player.lands.Find(l => l.id == request.landId);
            // The player that the command names: by id, else the one on the asking player's land.
            Player other = FindPlayer(request.playerId)
                ?? (land != null && land.invader != null && land.invader.player != null ? FindPlayer(land.invader.player.playerId) : null);
            if (other == null && (command == "Invasion.ScoutPlayer" || command == "Invasion.VisitPlayer" || command == "09-16.RaidPlayer"))
            {
                return Error("No such player");
            }
            switch (command)
            {
                case "MatchMaking.GetOpponents":
                    ((GetOpponentsResponse)response).opponents = Opponents(player);
                    break;
                case "MatchMaking.GetInvasions":
                    ((GetInvasionsResponse)response).opponents = Opponents(player);
                    break;
                case "Invasion.FindNewOpponent":
                    // Another player than the one on the land, where there is one.
                    List<Player> others = Others(player);
                    if (others.Count == 0)
                    {
                        return Error("No other player");
                    }
                    Player next = others.Find(p => p != other) ?? others[0];
                    player.lands.Remove(land);
                    land = new Land { id = request.landId, invader = new Invader { type = (int)InvaderType.Player, invasionTime = DateTime.UtcNow, player = Info(next) } };
                    player.lands.Add(land);
                    ((FindNewOpponentResponse)response).opponent = land;
                    break;
                case "Invasion.ScoutPlayer":
                    var scout = (ScoutPlayerResponse)response;
                    scout.playerBase = MainBase(other);
                    scout.teamLeaders = other.teamLeaders;
                    scout.units = other.units;
                    scout.traps = other.traps;
                    scout.invaderInfo = Info(other);
                    break;
                case "Invasion.VisitPlayer":
                    var visit = (VisitPlayerResponse)response;
                    visit.playerBase = MainBase(other);
                    visit.teamLeaders = other.teamLeaders;
                    visit.units = other.units;
                    break;
                case "09-16.RaidPlayer":
                    ((RaidPlayerResponse<object>)response).defense = new valriren.CachedSceneData(MainBase(other));
                    break;
                case "09-16.GetDefense":
                    ((GetDefenseResponse<object>)response).defense = new valriren.CachedSceneData(MainBase(player));
                    break;
                case "Invasion.GetLeaderboard":
                    var players = new List<Player>(_players.Values);
                    players.Sort((a, b) => b.medal.CompareTo(a.medal));
                    ((GetLeaderboardResponse)response).players = players.ConvertAll(Info);
                    break;
                case "Player.SaveSetting":
                    player.playerSetting = request.setting;
                    break;
            }
            return response;
        }

        private List<Player> Others(Player player)
        {
            var others = new List<Player>(_players.Values);
            others.Remove(player);
            return others;
        }

        /// <summary>
        /// The other players, each at its index as position.
        /// </summary>
        private List<Opponent> Opponents(Player player)
        {
            var opponents = new List<Opponent>();
            foreach (Player other in Others(player))
            {
                opponents.Add(new Opponent { position = new PositionInfo { positionId = opponents.Count.ToString() }, type = (int)InvaderType.Player, player = Info(other) });
            }
            return opponents;
        }

        private Player FindPlayer(string id)
        {
            foreach (Player player in _players.Values)
            {
                if (player.id == id)
                {
                    return player;
                }
            }
            return null;
        }

        private static Base MainBase(Player player)
        {
            return player.bases.Find(b => b.baseId == valriren.SiegeConfig.MainBaseId);
        }

        private static PlayerInfo Info(Player player)
        {
            return new PlayerInfo { playerId = player.id, name = player.name, level = player.level, medal = player.medal };
        }

        private static GameServerError Error(string message)
        {
            return new GameServerError { ret = 2, type = "BadRequest", message = message };
        }

        /// <summary>
        /// HTTP mode: POST /api/login and POST /api/game/&lt;command&gt;, each answered in the envelope
        /// {code, error, data}.
        /// </summary>
        private void OnPost(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            EasyJsonData body = EasyJsonData.Load(new StreamReader(context.Request.InputStream).ReadToEnd());
            object reply;
            if (path == "/api/login")
            {
                Player player = Login(body["token"].Data);
                string session = Guid.NewGuid().ToString("N");
                lock (_lock)
                {
                    _sessions[session] = player;
                }
                reply = new
                {
                    code = 200,
                    error = (object)null,
                    data = new { session = session, name = player.name, playerState = (int)PlayerState.Online, playerData = player },
                };
            }
            else if (path.StartsWith("/api/game/"))
            {
                string command = path.Substring("/api/game/".Length);
                Player player;
                lock (_lock)
                {
                    _sessions.TryGetValue(context.Request.Headers["X-SessionId"] ?? "", out player);
                }
                object response = player == null ? Error("Unknown session") : Answer(command, player, body);
                reply = response is GameServerError
                    ? new { code = 400, error = response, data = (object)null }
                    : (object)new { code = 200, error = (object)null, data = response };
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
                // A refused login is a close, which the client reports to the login's error handler.
                await socket.CloseAsync((WebSocketCloseStatus)4001, "No token", CancellationToken.None);
                return;
            }

            Player player = Login(token);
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
                object response = Answer(command, player, frame["data"]);
                var error = response as GameServerError;
                await Send(socket, new
                {
                    type = (int)ServerMessageTypes.Response,
                    data = new { requestId = requestId, error = error, data = error == null ? response : null },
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
