/*
 * Implements a WebSocket client for a game server. Login opens the socket with the token as
 * credentials, and game commands go out as JSON ClientMessage objects, each tagged with an
 * incrementing request ID that routes the reply back to its callback. Depending on
 * BatchRequestIntervalSeconds, a command is either sent at once by GameImmediate or queued until
 * BatchRequest drains the queue. OnMessageHandler parses each incoming frame and dispatches it by
 * type to the login, response or server-side-event handler, and those hand user callbacks to the
 * WebSocketCallback singleton rather than calling them directly. A companion MonoBehaviour sends
 * periodic pongs, and small DTO classes describe the wire format.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZenneRex.EasyJson;
using UnityEngine;
using WebSocketSharp;

namespace ZenneRex.GameServerSDK.Internal {

internal class WebSocketGameClient : IGameClient {
    /// <summary>
    /// Each public event forwards add and remove to a private delegate field, so the class can copy
    /// that field into a local before invoking or deferring it.
    /// </summary>
    public event Action<GameServerError> OnNetworkErrorEvent {
        add {
            _onNetworkError += value;
        }
        remove {
            _onNetworkError -= value;
        }
    }

    public event Action<GameServerError> OnGameErrorEvent {
        add {
            _onGameError += value;
        }
        remove {
            _onGameError -= value;
        }
    }

    public event Action<string> OnRequestEvent {
        add {
            _onRequest += value;
        }
        remove {
            _onRequest -= value;
        }
    }

    public event Action OnConnected {
        add {
            _onConnected += value;
        }
        remove {
            _onConnected -= value;
        }
    }

    /// <summary>
    /// The backing fields for this event and OnServerSideEvent start as no-op lambdas that outside
    /// code cannot remove, so they are invoked without null checks.
    /// </summary>
    public event EventHandler<GameServerDisconnectEventArgs> OnDisconnect {
        add {
            _onDisconnect += value;
        }
        remove {
            _onDisconnect -= value;
        }
    }

    public event EventHandler<GameServerSideEventArgs> OnServerSideEvent {
        add {
            _onServerSideEvent += value;
        }
        remove {
            _onServerSideEvent -= value;
        }
    }

    /// <summary>
    /// NextRequestId increments before returning, so the first ID used after construction or Reset
    /// is 2.
    /// </summary>
    private const int InitialRequestId = 1;
    /// <summary>
    /// GetCallbackBucket maps an ID to a bucket with modulo, e.g. ID 18 goes to bucket 18 % 16 = 2.
    /// </summary>
    private const int MAX_BUCKET = 16;
    /// <summary>
    /// Close code sent by Disconnect, in the 4000 to 4999 range that RFC 6455 leaves to
    /// applications.
    /// </summary>
    private static readonly ushort DisconnectCode = 4004;
    private static readonly string DisconnectReason = GameServerDisconnectCode.ClosedByGameClient.ToString();
    /// <summary>
    /// Fixed user name passed to SetCredentials; the login token is used as the password.
    /// </summary>
    private const string USERNAME = "zennerex";
    private GameServerConfig _config;
    private WebSocket _websocket;
    private DateTime _connectStartTime;
    /// <summary>
    /// Incremented atomically through Interlocked in NextRequestId, while Reset writes it directly.
    /// </summary>
    private volatile int _requestId = InitialRequestId;
    /// <summary>
    /// The constructor argument is only the capacity; InitializeWebsocket adds the 16 dictionaries,
    /// and GetCallbackBucket indexes this list, so it must run first.
    /// </summary>
    private List<Dictionary<int, Action<EasyJsonData>>> _responseCallbacks = new List<Dictionary<int, Action<EasyJsonData>>>(MAX_BUCKET);
    /// <summary>
    /// Holds commands until BatchRequest sends them; it is only filled when batching is enabled.
    /// </summary>
    private Queue<ClientMessage> _requestCallbacks = new Queue<ClientMessage>();

    /// <summary>
    /// Set by OnErrorHandler; on a failed login, OnCloseHandler reports this exception's message in
    /// place of the close reason. Reset clears it.
    /// </summary>
    private ErrorEventArgs _lastError;

    /// <summary>
    /// Login sets these callbacks, and they are cleared after a login message is processed or by
    /// Reset. OnCloseHandler uses whether _onLoginError is still set to tell a failed login from a
    /// later disconnect.
    /// </summary>
    private Action<LoginResponse> _onLoginResponse;
    private Action<GameServerError> _onLoginError;
    private Action<GameServerError> _onNetworkError;
    private Action<GameServerError> _onGameError;
    private Action<string> _onRequest;

    private Action _onConnected;
    private EventHandler<GameServerDisconnectEventArgs> _onDisconnect = (s, e) => { };
    private EventHandler<GameServerSideEventArgs> _onServerSideEvent = (s, e) => { };

    /// <summary>
    /// Maps a request ID to its command name and sent JSON so the response log can show both. It is
    /// created only if EnableDebugLog is true when the socket is initialized.
    /// </summary>
    private Dictionary<int, string[]> _DebugDicts;

    /// <summary>
    /// Pushes the config into both singletons and registers this instance as the heartbeat target,
    /// so the most recently constructed client is the one heartbeated; then builds the socket.
    /// </summary>
    public WebSocketGameClient(GameServerConfig config) {
        if (config == null) {
            throw new ArgumentNullException("config");
        }

        _config = config;

        // for WebSocketHeartbeat MonoBehaviour
        SingletonMonoBehaviour<WebSocketCallback>.Instance.Config = _config;
        SingletonMonoBehaviour<WebSocketHeartbeat>.Instance.Config = _config;
        SingletonMonoBehaviour<WebSocketHeartbeat>.Instance.Client = this;

        InitializeWebsocket();
    }

    /// <summary>
    /// Only starts an asynchronous connect; the outcome arrives later through ProcessLoginMessage
    /// or OnCloseHandler. If the socket is already open or connecting, this throws, but only after
    /// the stored callbacks have been replaced.
    /// </summary>
    public void Login(LoginRequest request, Action<LoginResponse> onResponse, Action<GameServerError> onError) {
        _onLoginResponse = onResponse;
        _onLoginError = onError;

        bool connectSuccess = Connect(request.token);
        if (!connectSuccess) // connect websocket
        {
            throw new InvalidOperationException("Already connected.");
        }
    }

    /// <summary>
    /// Reset runs as soon as CloseAsync returns, without waiting for the close event, so a
    /// logout-triggered close normally finds the login callbacks null and raises OnDisconnect.
    /// </summary>
    public void Logout() {
        Disconnect();
        Reset();
    }

    /// <summary>
    /// A socket in the Connecting state counts as connected, so Connect will not start a second
    /// handshake and Disconnect will close a socket that is still handshaking.
    /// </summary>
    public bool IsConnected {
        get {
            WebSocketState state = _websocket.ReadyState;
            return state == WebSocketState.Open ||
                state == WebSocketState.Connecting;
        }
    }

    private Dictionary<int, Action<EasyJsonData>> GetCallbackBucket(int requestId) {
        // Math.Abs keeps the index in range if the ID wraps negative after overflow, e.g. -18 % 16
        // = -2, which gives bucket 2.
        int bucketIndex = Math.Abs(requestId % MAX_BUCKET);
        Dictionary<int, Action<EasyJsonData>> bucket = _responseCallbacks[bucketIndex];
        return bucket;
    }

    /// <summary>
    /// Each bucket is locked separately, so callers touching different buckets do not contend;
    /// Dictionary.Add throws if the ID is already pending.
    /// </summary>
    private void AddCallback(int requestId, Action<EasyJsonData> onResponse) {
        Dictionary<int, Action<EasyJsonData>> bucket = GetCallbackBucket(requestId);
        lock (bucket) {
            bucket.Add(requestId, onResponse);
        }
    }

    /// <summary>
    /// Called when a send fails so that no callback waits for a reply that will never come.
    /// </summary>
    private void RemoveCallback(int requestId) {
        Dictionary<int, Action<EasyJsonData>> bucket = GetCallbackBucket(requestId);
        lock (bucket) {
            if (bucket.ContainsKey(requestId)) {
                bucket.Remove(requestId);
            }
        }
    }

    /// <summary>
    /// The lookup and the removal share one lock, so a response callback is handed out at most
    /// once, even if the same request ID arrives twice.
    /// </summary>
    private Action<EasyJsonData> GetAndRemoveCallback(int requestId) {
        Dictionary<int, Action<EasyJsonData>> bucket = GetCallbackBucket(requestId);
        Action<EasyJsonData> onResponse = null;
        lock (bucket) {
            if (bucket.ContainsKey(requestId)) {
                onResponse = bucket[requestId];
                bucket.Remove(requestId);
            }
        }
        return onResponse;
    }

    /// <summary>
    /// A zero or negative BatchRequestIntervalSeconds means immediate sending. Otherwise the ID is
    /// assigned now and the message is queued, so IDs follow queue order.
    /// </summary>
    public void Game<T>(GameCommand<T> command, Action<T> onResponse, Action<GameServerError> onError) where T : GameCommandResponse {
        if (_config.WebSocket.BatchRequestIntervalSeconds <= 0) {
            GameImmediate(command, onResponse, onError);
            return;
        }

        int requestId = NextRequestId();
        ClientMessage wrapper = new ClientMessage {
            command = command.GetCommandName(),
            requestId = requestId,
            data = command,
            onResponse = delegate (EasyJsonData jsonResponseData) {
                // Parses the reply on the thread that delivered the message, then defers every
                // user callback through WebSocketCallback.
                ResponseData<T> responseData = EasyJson.EasyJson.ToObject<ResponseData<T>>(jsonResponseData);
                SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                    var onGameError = _onGameError;
                    // On success, a nonzero ret is reported to the global game-error handler, and
                    // onResponse still receives the data. On error, onError is preferred, with the
                    // global handler as fallback.
                    if (responseData.error == null) {
                        if (responseData.data != null && responseData.data.ret != 0 && onGameError != null) {
                            var error = new GameServerError {
                                type = GameServerErrorCode.InternalError.ToString(),
                                ret = responseData.data.ret,
                                message = string.Format("\nRequestID:{0}\nRequestName:{1}\nRetCode:{2}", requestId, command.GetCommandName(), responseData.data.ret)
                            };
                            onGameError(error);
                        }
                        if (onResponse != null) {
                            onResponse(responseData.data);
                        }

                    } else {
                        // Replaces the server's error message with the request ID and command
                        // name.
                        responseData.error.message = string.Format("\nRequestID:{0}\nRequestName:{1}", requestId, command.GetCommandName());
                        if (onError != null) {
                            onError(responseData.error);
                        } else if (onGameError != null) {
                            onGameError(responseData.error);
                        }
                    }
                });
            },
            onError = onError
        };
        // Nothing is sent here; BatchRequest serializes and sends the queued message.
        _requestCallbacks.Enqueue(wrapper);

        // OnRequestEvent fires for every command except balance-check and sync-time, at queue time
        // rather than at send time.
        if (command.GetCommandName() != "balance-check" && command.GetCommandName() != "sync-time") {
            var onRequestHandler = _onRequest;
            if (onRequestHandler != null) {
                onRequestHandler(command.GetCommandName());
            }
        }
    }

    /// <summary>
    /// Returns without touching the queue when disconnected, so queued messages stay for a later
    /// call.
    /// </summary>
    public void BatchRequest() {
        if (!IsConnected) {
            return;
        }

        while (_requestCallbacks.Count > 0) {
            ClientMessage message = _requestCallbacks.Dequeue();
            int requestId = message.requestId;
            // onResponse and onError are marked EasyJsonExclude, so only command, requestId and
            // data reach the wire.
            var json = EasyJson.EasyJson.ToJson(message);
            Action<GameServerError> onError = message.onError;

            if (_config.EnableDebugLog) {
                if (_DebugDicts.ContainsKey(requestId)) {
                    _DebugDicts.Remove(requestId);
                }
                _DebugDicts.Add(requestId, new[] {
                    message.command, json
                });
            }

            // The callback is registered before SendAsync so that a reply arriving before the send
            // completes still finds it.
            AddCallback(requestId, message.onResponse);

            // A false completion removes the callback, then queues a separate "Failed sending
            // request." error for both the global network-error handler and the request's own
            // onError.
            _websocket.SendAsync(json, delegate (bool completed) {
                if (!completed) {
                    RemoveCallback(requestId);
                    if (_config.EnableDebugLog) {
                        if (_DebugDicts.ContainsKey(requestId)) {
                            _DebugDicts.Remove(requestId);
                        }
                    }
                    var onNetworkError = _onNetworkError;
                    if (onNetworkError != null) {
                        var error = new GameServerError() { type = GameServerErrorCode.NetworkError.ToString(), message = "Failed sending request." };
                        SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                            onNetworkError(error);
                        });

                    }

                    if (onError != null) {
                        var error = new GameServerError() { type = GameServerErrorCode.NetworkError.ToString(), message = "Failed sending request." };
                        SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                            onError(error);
                        });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Unlike the queued path, a disconnected socket is reported to onError immediately, without
    /// deferral and without the global network-error handler.
    /// </summary>
    private void GameImmediate<T>(GameCommand<T> command, Action<T> onResponse, Action<GameServerError> onError) where T : GameCommandResponse {
        if (!IsConnected) {
            if (onError != null) {
                var error = new GameServerError { type = GameServerErrorCode.NetworkError.ToString(), message = "WebSocket not connected." };
                onError(error);
            }

            return;
        }

        int requestId = NextRequestId();

        ClientMessage wrapper = new ClientMessage {
            command = command.GetCommandName(),
            requestId = requestId,
            data = command
        };
        // Serialized before any callback is attached; here the wrapper carries only the wire
        // fields.
        string json = EasyJson.EasyJson.ToJson(wrapper);

        Action<EasyJsonData> cb = delegate (EasyJsonData jsonResponseData) {
            ResponseData<T> responseData = EasyJson.EasyJson.ToObject<ResponseData<T>>(jsonResponseData);
            SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                var onGameError = _onGameError;
                if (responseData.error == null) {
                    if (responseData.data != null && responseData.data.ret != 0 && onGameError != null) {
                        var error = new GameServerError {
                            type = GameServerErrorCode.InternalError.ToString(),
                            ret = responseData.data.ret,
                            message = string.Format("\nRequestID:{0}\nRequestName:{1}\nRetCode:{2}", requestId, command.GetCommandName(), responseData.data.ret)
                        };
                        onGameError(error);
                    }
                    if (onResponse != null) {
                        onResponse(responseData.data);
                    }

                } else {
                    responseData.error.message = string.Format("\nRequestID:{0}\nRequestName:{1}", requestId, command.GetCommandName());
                    if (onError != null) {
                        onError(responseData.error);
                    } else if (onGameError != null) {
                        onGameError(responseData.error);
                    }
                }
            });
        };

        // Registered before SendAsync for the same reason as in BatchRequest: the reply may arrive
        // first.
        AddCallback(requestId, cb);

        if (_config.EnableDebugLog) {
            if (_DebugDicts.ContainsKey(requestId)) {
                _DebugDicts.Remove(requestId);
            }
            _DebugDicts.Add(requestId, new[] {
                command.GetCommandName(), json
            });
        }

        _websocket.SendAsync(json, delegate (bool completed) {
            if (!completed) {
                RemoveCallback(requestId);
                if (_config.EnableDebugLog) {
                    if (_DebugDicts.ContainsKey(requestId)) {
                        _DebugDicts.Remove(requestId);
                    }
                }
                var onNetworkError = _onNetworkError;
                if (onNetworkError != null) {
                    var error = new GameServerError() { type = GameServerErrorCode.NetworkError.ToString(), message = "Failed sending request." };
                    SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                        onNetworkError(error);
                    });

                }

                if (onError != null) {
                    var error = new GameServerError() { type = GameServerErrorCode.NetworkError.ToString(), message = "Failed sending request." };
                    SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                        onError(error);
                    });
                }
            }
        });
        if (command.GetCommandName() != "balance-check" && command.GetCommandName() != "sync-time") {
            var onRequestHandler = _onRequest;
            if (onRequestHandler != null) {
                onRequestHandler(command.GetCommandName());
            }
        }
    }

    /// <summary>
    /// Only logs how long the handshake took; login success is signalled later by the server's
    /// login message.
    /// </summary>
    private void OnOpenHandler(object sender, EventArgs e) {
        if (_config.EnableDebugLog) {
            Debug.Log(string.Format("WebSocket connected after {0} ms", (DateTime.Now - _connectStartTime).TotalMilliseconds));
        }
    }

    /// <summary>
    /// Each frame is expected to be a JSON object with a numeric "type" and a "data" field. A frame
    /// that fails to parse is logged and dropped.
    /// </summary>
    private void OnMessageHandler(object sender, MessageEventArgs e) {
        int type; EasyJsonData data;

        try {
            var json = EasyJsonData.Load(e.Data);
            type = int.Parse(json["type"].Data);
            data = json["data"];
        } catch (Exception ex) {
            Debug.LogError(ex);
            return;
        }

        // Any integer casts to the enum, and unmatched values fall to default. Response frames are
        // not logged here, because ProcessResponseMessage logs them together with their request.
        switch ((ServerMessageTypes)type) {
            case ServerMessageTypes.Login:
                if (_config.EnableDebugLog) {
                    Debug.Log(string.Format("OnMessage: {0}", e.Data));
                }
                ProcessLoginMessage(data);
                break;
            case ServerMessageTypes.Response:
                ProcessResponseMessage(data, e.Data);
                break;
            case ServerMessageTypes.ServerSideEvent:
                if (_config.EnableDebugLog) {
                    Debug.Log(string.Format("OnMessage: {0}", e.Data));
                }
                ProcessServerSideEventMessage(data);
                break;
            default:
                if (_config.EnableDebugLog) {
                    Debug.Log(string.Format("OnMessage: {0}", e.Data));
                }
                Debug.Log("Unknow message type from server: " + type);
                Debug.Log(e.Data);
                break;
        }
    }

    /// <summary>
    /// If login callbacks are still set, the close is reported as a login failure through
    /// _onLoginError; otherwise it raises OnDisconnect.
    /// </summary>
    private void OnCloseHandler(object sender, CloseEventArgs e) {
        if (_config.EnableDebugLog) {
            Debug.Log(string.Format("WebSocket closed, code={0}, reason={1}", e.Code, e.Reason));
        }

        var loginErrorHandler = _onLoginError;
        if (loginErrorHandler != null) {
            var message = e.Reason;
            if (_lastError != null) {
                message = _lastError.Exception.Message;
            }
            var error = new GameServerError { type = GameServerErrorCode.NetworkError.ToString(), message = message };
            // Queues only when the WebSocketCallback instance evaluates true under Unity's object
            // check; otherwise the notification is dropped.
            if (SingletonMonoBehaviour<WebSocketCallback>.Instance) {
                SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                    loginErrorHandler(error);
                });
            }
        } else { // server kick
            var onDisconnect = _onDisconnect;
            var args = new GameServerDisconnectEventArgs {
                Code = e.Code,
                Reason = e.Reason
            };

            // add to main thread queue, execute later
            if (SingletonMonoBehaviour<WebSocketCallback>.Instance) {
                SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                    onDisconnect(this, args);
                });
            }
        }
    }

    /// <summary>
    /// Only records the error for OnCloseHandler; no user callback is raised here.
    /// </summary>
    private void OnErrorHandler(object sender, ErrorEventArgs e) {
        _lastError = e;
        if (_config.EnableDebugLog) {
            Debug.LogError(e.Message);
            Debug.LogException(e.Exception);
        }
    }

    /// <summary>
    /// The null check makes this setup run once, creating the buckets and attaching handlers before
    /// any request can use them.
    /// </summary>
    private void InitializeWebsocket() {
        if (_websocket == null) {
            for (int i = 0; i < MAX_BUCKET; ++i) {
                _responseCallbacks.Add(new Dictionary<int, Action<EasyJsonData>>());
            }

            _websocket = new WebSocket(_config.WebSocket.URL);

            _websocket.OnOpen += OnOpenHandler;
            _websocket.OnMessage += OnMessageHandler;
            _websocket.OnClose += OnCloseHandler;
            _websocket.OnError += OnErrorHandler;

            if (_config.EnableDebugLog) {
                _DebugDicts = new Dictionary<int, string[]>();
            }
        }
    }

    /// <summary>
    /// Returns the incremented value; Interlocked.Increment wraps to int.MinValue past
    /// int.MaxValue.
    /// </summary>
    private int NextRequestId() {
        return Interlocked.Increment(ref _requestId);
    }

    /// <summary>
    /// Restarts ID numbering and discards pending response callbacks without calling them. The
    /// batch queue and debug entries are left as they are.
    /// </summary>
    private void Reset() {
        _requestId = InitialRequestId;
        _lastError = null;

        _onLoginResponse = null;
        _onLoginError = null;

        // Locks the list itself as well as each bucket while clearing it.
        lock (_responseCallbacks) {
            foreach (var bucket in _responseCallbacks) {
                lock (bucket) {
                    bucket.Clear();
                }
            }
        }
    }

    /// <summary>
    /// With preAuth set to true, the credentials are sent with the opening handshake rather than
    /// after a challenge.
    /// </summary>
    private bool Connect(string token) {
        if (!IsConnected) {
            _websocket.SetCredentials(USERNAME, token, true);
            _websocket.ConnectAsync();
            // Read by OnOpenHandler to log the handshake duration.
            _connectStartTime = DateTime.Now;

            if (_config.EnableDebugLog) {
                Debug.Log(string.Format("Connecting to {0}", _websocket.Url.AbsoluteUri));
            }
            return true;
        } else {
            if (_config.EnableDebugLog) {
                Debug.Log(string.Format("Already connected to {0}, simply ignore.", _websocket.Url.AbsoluteUri));
            }
            return false;
        }
    }

    private void Disconnect() {
        if (IsConnected) {
            _websocket.CloseAsync(DisconnectCode, DisconnectReason);
            if (_config.EnableDebugLog) {
                Debug.Log(string.Format("Disconnecting from {0}", _websocket.Url.AbsoluteUri));
            }
        } else {
            if (_config.EnableDebugLog) {
                Debug.Log(string.Format("Not connected to {0}, simply ignore.", _websocket.Url.AbsoluteUri));
            }
        }
    }

    /// <summary>
    /// The finally block clears the login callbacks even if parsing throws, so any later close is
    /// treated as a disconnect.
    /// </summary>
    private void ProcessLoginMessage(EasyJsonData loginData) {
        try {
            ParseLoginMessageAndCallback(loginData);
        } finally {
            _onLoginResponse = null;
            _onLoginError = null;
        }
    }

    /// <summary>
    /// The callbacks are copied into locals before deferral, because ProcessLoginMessage nulls the
    /// fields right after this returns.
    /// </summary>
    private void ParseLoginMessageAndCallback(EasyJsonData json) {
        var loginData = EasyJson.EasyJson.ToObject<LoginData>(json);
        // When authenticated is false, the login error handler is invoked instead.
        if (loginData.authenticated) {
            var onLoginResponse = _onLoginResponse;
            if (onLoginResponse != null) {
                var response = new LoginResponse {
                    name = loginData.playerName,
                    session = loginData.sessionId,
                    playerState = loginData.playerState,
                    playerData = loginData.playerData
                };
                SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                    onLoginResponse(response);
                });
            }
        } else {
            var onLoginError = _onLoginError;
            if (onLoginError != null) {
                var error = new GameServerError { type = GameServerErrorCode.InternalError.ToString(), message = "Login not authenticated." };
                SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
                    onLoginError(error);
                });
            }
        }
    }

    /// <summary>
    /// The request ID is read from the response data; a reply whose callback is gone, such as after
    /// Reset or a failed send, is only logged.
    /// </summary>
    private void ProcessResponseMessage(EasyJsonData responseData, string data) {
        int requestId = int.Parse(responseData["requestId"].Data);
        if (_config.EnableDebugLog) {
            string[] msg = _DebugDicts[requestId];
            Debug.Log(string.Format("++Sent message={0}, data={1}\n++Receive data={2}", msg[0], msg[1], data));
            _DebugDicts.Remove(requestId);
        }

        Action<EasyJsonData> onResponse = GetAndRemoveCallback(requestId);
        if (onResponse != null) {
            onResponse(responseData);
        } else {
            Debug.Log("Can not find callback for requestId " + requestId);
        }
    }

    /// <summary>
    /// Parses the event on the receiving thread and defers the handler call; the handler field is
    /// never null because of its initial no-op.
    /// </summary>
    private void ProcessServerSideEventMessage(EasyJsonData json) {
        var data = EasyJson.EasyJson.ToObject<ServerSideEventData>(json);
        var onServerSideEvent = _onServerSideEvent;
        var args = new GameServerSideEventArgs {
            Type = data.eventType,
            Data = data.eventData
        };

        SingletonMonoBehaviour<WebSocketCallback>.Instance.AddCallback(delegate {
            onServerSideEvent(this, args);
        });
    }

    /// <summary>
    /// Sends an unsolicited pong frame, which RFC 6455 allows as a one-way keep-alive.
    /// </summary>
    internal void SendHeartbeat() {
        if (IsConnected) {
            _websocket.Pong(); // dummy heartbeat
        }
    }
}

/// <summary>
/// Polls once a second until a config is set, then stops polling and schedules HeartBeat at the
/// configured interval. A zero or negative interval disables heartbeats, and the interval is read
/// only once.
/// </summary>
internal class WebSocketHeartbeat : SingletonMonoBehaviour<WebSocketHeartbeat> {
    private GameServerConfig _config;
    private WebSocketGameClient _client;

    public WebSocketHeartbeat() {
    }

    public GameServerConfig Config {
        set {
            _config = value;
        }
    }

    public WebSocketGameClient Client {
        set {
            _client = value;
        }
    }

    void Start() {
        // InvokeRepeating finds the method by its string name, so renaming CheckConfig breaks this
        // call.
        InvokeRepeating("CheckConfig", 1f, 1f);
    }

    void Update() {
    }

    private void CheckConfig() {
        if (_config != null) {
            CancelInvoke("CheckConfig");
            int interval = _config.WebSocket.HeartbeatIntervalSeconds;
            if (interval > 0) {
                InvokeRepeating("HeartBeat", interval, interval);
            }
        }
    }

    private void HeartBeat() {
        if (_client != null) {
            _client.SendHeartbeat();
        }
    }
}

/// <summary>
/// The request envelope: command, requestId and data are serialized, while the two callbacks travel
/// only in memory.
/// </summary>
internal class ClientMessage {
    public string command { get; set; }
    public int requestId { get; set; }
    public object data { get; set; }

    [EasyJsonExclude]
    public Action<EasyJsonData> onResponse { get; set; }
    [EasyJsonExclude]
    public Action<GameServerError> onError { get; set; }

    public ClientMessage() {
    }
}

/// <summary>
/// Typed form of the {type, data} envelope that OnMessageHandler reads by hand.
/// </summary>
internal class ServerMessage<T> {
    public int type { get; set; }
    public T data { get; set; }
}

internal class LoginMessage : ServerMessage<LoginData> {
}

internal class LoginData {
    public bool authenticated { get; set; }
    public string sessionId { get; set; }
    public string playerName { get; set; }
    public int playerState { get; set; }
    public EasyJsonData playerData { get; set; }
}

internal class ResponseMessage<T> : ServerMessage<ResponseData<T>> {
}

/// <summary>
/// The Game handlers check error first and use data only when error is null.
/// </summary>
internal class ResponseData<T> {
    public int requestId { get; set; }
    public GameServerError error { get; set; }
    public T data { get; set; }
}

internal class ServerSideEventMessage<T> : ServerMessage<ServerSideEventData> {
}

internal class ServerSideEventData {
    public int eventType { get; set; }
    public EasyJsonData eventData { get; set; }
}

class WebSocketThreading {
    public WebSocketThreading() {
    }

    /// <summary>
    /// Throws ApplicationException when called on a background thread, optionally logging the
    /// thread's details first.
    /// </summary>
    public static void ThrowIfNotOnMainThread(bool logCurrentThread) {
        if (logCurrentThread) {
            LogCurrentThread();
        }

        if (Thread.CurrentThread.IsBackground) {
            throw new System.ApplicationException("Can not perform callback on background thread.");
        }
    }

    public static void LogCurrentThread() {
        var t = Thread.CurrentThread;
        Debug.Log(string.Format("IsBackground: {0}, IsThreadPoolThread: {1}, ThreadId: {2}", t.IsBackground, t.IsThreadPoolThread, t.ManagedThreadId));
    }
}

}
