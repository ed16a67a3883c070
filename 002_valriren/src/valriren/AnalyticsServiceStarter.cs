using System.Text;
using Amazon.CognitoIdentity;
using ZenneRex.DataAnalytics.Client;
using ZenneRex.DataAnalytics.EventModel;
using ZenneRex.DataManager;

namespace valriren
{
    /// <summary>
    /// Starts the sending of analytics: events of the given level and above are collected, and an
    /// AnalyticsServiceAgent sends them through Amazon Kinesis Firehose. The game starts it once,
    /// with its global managers, from GlobalConfig's analytics settings and the Firehose config
    /// file (ReadFirehoseConfig), and stops the returned agent when it quits.
    /// </summary>
    public static class AnalyticsServiceStarter
    {
        /// <param name="minSendInterval">GlobalConfig.AnalyticsDataMinSendInterval, in milliseconds</param>
        /// <param name="maxSendInterval">GlobalConfig.AnalyticsDataMaxSendInterval, in milliseconds</param>
        /// <param name="lingerTime">GlobalConfig.AnalyticsServiceLingerTime: how long Stop waits for the last send, in milliseconds</param>
        public static AnalyticsServiceAgent Start(AnalyticsEventLevel eventLevel, int minSendInterval, int maxSendInterval, int lingerTime,
            AmazonKinesisFirehoseConfig firehoseConfig, CognitoAWSCredentials credentials)
        {
            AnalyticsContext.Instance.EventLevel = eventLevel;

            AnalyticsServiceAgentConfig agentConfig = new AnalyticsServiceAgentConfig();
            agentConfig.MinSendInterval = minSendInterval;
            agentConfig.MaxSendInterval = maxSendInterval;
            agentConfig.LingerTime = lingerTime;

            AnalyticsServiceAgent agent = new AnalyticsServiceAgent(new AmazonKinesisFirehose(firehoseConfig, credentials), agentConfig);
            agent.Start();
            return agent;
        }

        /// <summary>
        /// {"Credential":{"ServiceName","Region"},"ServiceUri","ServiceVersion","StreamName","MaxDataSize"}.
        /// </summary>
        public static readonly string FIREHOSE_CONFIG_FILE_NAME = "Config/AmazonKinesisFirehoseConfig";

        /// <summary>
        /// The Firehose service address, stream and package size, read from the resources as
        /// GlobalManager reads GlobalConfig; a missing or unreadable file throws ZenneRexDataException.
        /// </summary>
        public static AmazonKinesisFirehoseConfig ReadFirehoseConfig()
        {
            return ResourceDataReader.ReadJson<AmazonKinesisFirehoseConfig>(FIREHOSE_CONFIG_FILE_NAME, Encoding.UTF8);
        }
    }
}
