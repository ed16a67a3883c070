/*
 * WebSocket settings; GameServerAPI reads BatchRequestIntervalSeconds to schedule batch requests.
 */
namespace ZenneRex.GameServerSDK.Internal
{
    internal class WebSocketConfig
    {
        public string URL { get; set; }

        public int HeartbeatIntervalSeconds { get; set; }

        public int BatchRequestIntervalSeconds { get; set; }
    }
}
