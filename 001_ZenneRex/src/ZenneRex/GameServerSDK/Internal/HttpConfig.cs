/*
 * Part of GameServerConfig that goes to the HTTP client when UseWebSocket is false.
 */
namespace ZenneRex.GameServerSDK.Internal
{
    internal class HttpConfig
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public bool UseHttps { get; set; }

        public bool ReportErrorAsSuccess { get; set; }
    }
}
