/*
 * Top-level game server settings read from JSON; UseWebSocket decides whether the WebSocket or the
 * HTTP client is built.
 */
namespace ZenneRex.GameServerSDK.Internal
{
    internal class GameServerConfig
    {
        public bool EnableDebugLog { get; set; }
        public bool UseWebSocket { get; set; }

        public HttpConfig Http { get; set; }
        public WebSocketConfig WebSocket { get; set; }
    }
}
