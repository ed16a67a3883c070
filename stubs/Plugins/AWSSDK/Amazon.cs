// Stand-in for the AWS SDK for Unity's Amazon namespace: region endpoints and the logging setting.
using System.Collections.Generic;

namespace Amazon
{
    public class RegionEndpoint
    {
        private static readonly Dictionary<string, RegionEndpoint> s_Endpoints = new Dictionary<string, RegionEndpoint>();

        public static readonly RegionEndpoint USEast1 = GetBySystemName("us-east-1");

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }

        /// <summary>
        /// The endpoint of the region with that name (such as "us-east-1"); the same object for the same name.
        /// </summary>
        public static RegionEndpoint GetBySystemName(string systemName)
        {
            lock (s_Endpoints)
            {
                RegionEndpoint endpoint;
                if (!s_Endpoints.TryGetValue(systemName, out endpoint))
                {
                    endpoint = new RegionEndpoint(systemName);
                    s_Endpoints.Add(systemName, endpoint);
                }
                return endpoint;
            }
        }

        public override string ToString()
        {
            return SystemName;
        }
    }

    public enum ResponseLoggingOption
    {
        Never,
        OnError,
        Always
    }

    public class LoggingConfig
    {
        /// <summary>
        /// Which service responses are written to the Unity log.
        /// </summary>
        public ResponseLoggingOption LogResponses { get; set; }
    }

    public static class AWSConfigs
    {
        private static readonly LoggingConfig s_LoggingConfig = new LoggingConfig();

        public static LoggingConfig LoggingConfig
        {
            get { return s_LoggingConfig; }
        }
    }
}
