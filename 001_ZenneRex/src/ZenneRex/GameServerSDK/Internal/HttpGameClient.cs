/*
 * Sends login and game commands to the game server over HTTP, using the shared HTTP singleton. The
 * constructor builds the base endpoint and passes the config to HTTP. Login goes out as an
 * immediate post and stores the session id. Game commands require that session id, send it as a
 * header, and go out as queued posts. Every JSON reply is parsed into a ResponseContainer, which
 * then calls the caller's response or error callback.
 */
using System;
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using UnityEngine;
using WebSocketSharp;
using ZenneRex.GameServerSDK;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK.Internal;

namespace ZenneRex.GameServerSDK.Internal
{
    internal class HttpGameClient : IGameClient
    {
        private GameServerConfig _config;
        private string _endpoint;

        public HttpGameClient(GameServerConfig gameServerConfig)
        {
            if (gameServerConfig == null)
            {
                throw new ArgumentNullException("gameServerConfig");
            }

            // HTTP SDK initialization
            HttpConfig httpConfig = gameServerConfig.Http;
            _endpoint = string.Format("{0}://{1}{2}/api",
                httpConfig.UseHttps ? "https" : "http",
                httpConfig.Host,
                httpConfig.Port == 80 || httpConfig.Port == 443 ? string.Empty : (":" + httpConfig.Port));

            // Misc
            _config = gameServerConfig;
            // The HTTP singleton needs the config before any post builds a request, so it is set
            // here, before Login or Game can run.
            SingletonMonoBehaviour<HTTP>.Instance.Config = _config;
        }

        #region IGameClient

        /// <summary>
        /// Starting with an empty handler means the delegate is never null, even when no one has
        /// subscribed.
        /// </summary>
        private EventHandler<GameServerDisconnectEventArgs> _onDisconnect = (object a, GameServerDisconnectEventArgs b) => { };
        public event EventHandler<GameServerDisconnectEventArgs> OnDisconnect { add { _onDisconnect += value; } remove { _onDisconnect -= value; } }

        private EventHandler<GameServerSideEventArgs> _onServerSideEvent = (object a, GameServerSideEventArgs b) => { };
        public event EventHandler<GameServerSideEventArgs> OnServerSideEvent { add { _onServerSideEvent += value; } remove { _onServerSideEvent -= value; } }

        public event Action OnConnected;
        public event Action<GameServerError> OnNetworkErrorEvent;
        public event Action<GameServerError> OnGameErrorEvent;
        public event Action<string> OnRequestEvent;

        public string SessionId { get; private set; }

        public void Login(LoginRequest request, Action<LoginResponse> onResponse, Action<GameServerError> onError)
        {
            string url = GetURL(request.RelativeURL);
            string body = EasyJson.EasyJson.ToJson(request);
            HTTP.Instance.PostImmediately(url, body, null, null,
                responseCallback: (int statusCode, string responseBody) =>
                {
                    // Success is judged from the code field in the JSON body; the HTTP status code
                    // passed in is not read.
                    ResponseContainer<LoginResponse> responseObject = EasyJson.EasyJson.ToObject<ResponseContainer<LoginResponse>>(responseBody);
                    if (responseObject.IsSuccessful)
                    {
                        // Only a successful login sets the session id that IsLoggedIn and Game
                        // depend on.
                        SessionId = responseObject.data.session;
                    }
                    responseObject.Callback(onResponse, onError);
                },
                errorCallback: (string errorMsg) =>
                {
                    ProcessClientError<LoginResponse>(errorMsg, onError);
                });
        }

        public void Logout()
        {
        }

        public bool IsConnected
        {
            get
            {
                return false;
            }
        }

        public void Game<TResponse>(GameCommand<TResponse> command, Action<TResponse> onResponse, Action<GameServerError> onError) where TResponse : GameCommandResponse
        {
            // Throws at once, without sending anything, when no successful Login has stored a
            // session id.
            if (!IsLoggedIn)
            {
                throw new ApplicationException("You must login first before doing game logic.");
            }

            string url = GetURL(command.RelativeURL);
            string body = EasyJson.EasyJson.ToJson(command);
            // Queued posting sends game commands one at a time, in call order, each carrying the
            // session id header.
            HTTP.Instance.PostQueued(url, body, "X-SessionId", SessionId,
                responseCallback: (int statusCode, string responseBody) =>
                {
                    var responseObject = EasyJson.EasyJson.ToObject<ResponseContainer<TResponse>>(responseBody);
                    responseObject.Callback(onResponse, onError);
                },
                errorCallback: (string errorMsg) =>
                {
                    ProcessClientError<TResponse>(errorMsg, onError);
                });
        }

        public void BatchRequest()
        {
        }

        #endregion

        #region Private

        private bool IsLoggedIn
        {
            get { return !string.IsNullOrEmpty(SessionId); }
        }

        private string GetURL(string relativeURL)
        {
            // Leading slashes on the relative path are trimmed so exactly one slash joins it to
            // the endpoint. For example, "/game/move" becomes "{endpoint}/game/move".
            return string.Format("{0}/{1}", _endpoint, relativeURL.TrimStart('/'));
        }

        private static void ProcessClientError<TResponse>(string errorMsg, Action<GameServerError> onError)
        {
            if (onError == null) return;

            // Code -1 is not 200, so Callback always takes the error path and delivers this
            // NetworkError to onError.
            var errorContainer = new ResponseContainer<TResponse>()
            {
                code = -1,
                error = new GameServerError()
                {
                    @type = GameServerErrorCode.NetworkError.ToString(),
                    message = errorMsg,
                },
            };
            errorContainer.Callback(null, onError);
        }

        #endregion
    }
}
