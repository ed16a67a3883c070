using System;

namespace ZenneRex.GameServerSDK
{
    /// <summary>
    /// A connection to the game server, over HTTP or WebSocket (GameServerAPI.Client). The
    /// callbacks run on the main thread; either may be left out.
    /// </summary>
    public interface IGameClient
    {
        event Action OnConnected;
        event EventHandler<GameServerDisconnectEventArgs> OnDisconnect;
        event EventHandler<GameServerSideEventArgs> OnServerSideEvent;
        /// <summary>
        /// A request that could not be sent.
        /// </summary>
        event Action<GameServerError> OnNetworkErrorEvent;
        /// <summary>
        /// A game error that no onError of the caller took, or a reply whose ret is not 0.
        /// </summary>
        event Action<GameServerError> OnGameErrorEvent;
        /// <summary>
        /// The command name of each request sent (balance-check and sync-time aside).
        /// </summary>
        event Action<string> OnRequestEvent;

        bool IsConnected { get; }

        void Login(LoginRequest request, Action<LoginResponse> onResponse = null, Action<GameServerError> onError = null);

        void Logout();

        void Game<TResponse>(GameCommand<TResponse> command, Action<TResponse> onResponse = null, Action<GameServerError> onError = null)
            where TResponse : GameCommandResponse;

        /// <summary>
        /// Sends the commands queued since the last call (WebSocket mode with a batch interval).
        /// </summary>
        void BatchRequest();
    }
}
