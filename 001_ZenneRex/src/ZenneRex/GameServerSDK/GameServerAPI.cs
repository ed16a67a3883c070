/*
 * A Unity singleton loads the "gameserver" text resource as JSON config and builds either a
 * WebSocket or an HTTP client from it. It then exposes that client statically. When WebSocket is
 * enabled with a positive batch interval, it schedules repeated batch sends through that client.
 */
using UnityEngine;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK.Internal;

namespace ZenneRex.GameServerSDK
{
    public sealed class GameServerAPI : SingletonMonoBehaviour<GameServerAPI>
    {
        private const string GAMESERVER_CONFIG_WITHOUT_EXTENTION = "gameserver";

        private static GameServerConfig _config;

        private IGameClient _client;

        /// <summary>
        /// Null until the singleton instance exists.
        /// </summary>
        public static IGameClient Client => Instance != null ? Instance._client : null;

        protected override void Initialize()
        {
            // This must run before the checks below, because CreateGameClient is what assigns
            // _config.
            _client = CreateGameClient();

            // 发送批量消息
            if (null != _client && _config.UseWebSocket)
            {
                var interval = _config.WebSocket.BatchRequestIntervalSeconds;
                // Zero or a negative value turns batching off. With 2, BatchRequest first runs
                // after 2 seconds and then every 2 seconds.
                if (interval > 0)
                {
                    InvokeRepeating(nameof(BatchRequest), interval, interval);
                }
            }
        }

        private static IGameClient CreateGameClient()
        {
            _config = LoadConfig();
            // 创建客户端
            if (_config.UseWebSocket)
            {
                return new WebSocketGameClient(_config);
            }

            return new HttpGameClient(_config);
        }

        private static GameServerConfig LoadConfig()
        {
            var configFile = Resources.Load<TextAsset>(GAMESERVER_CONFIG_WITHOUT_EXTENTION);
            var jsonText = configFile.text;
            return EasyJson.EasyJson.ToObject<GameServerConfig>(jsonText);
        }

        private void BatchRequest() => Client.BatchRequest();
    }
}
