using System.Text;
using ZenneRex.DataAnalytics.Client;
using ZenneRex.DataManager;

namespace valriren
{
    public static partial class AnalyticsServiceStarter
    {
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
