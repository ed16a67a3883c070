using ZenneRex.Net.Http;

namespace ZenneRex.DataAnalytics.Client
{
    /// <summary>
    /// Header names and timestamp formats shared by request signing.
    /// </summary>
    internal static class AmazonCommonConst
    {
        //automatically generated headers
        public static readonly string X_AMZ_DATE_HEADER = "X-Amz-Date";
        public static readonly string X_AMZ_TARGET_HEADER = "X-Amz-Target";
        public static readonly string X_AMZ_CLIENT_CONTEXT_HEADER = "X-Amz-Client-Context";

        // STS specific headers
        public static readonly string X_AMZ_SECURITY_TOKEN_HEADER = "X-Amz-Security-Token";

        // these are the set of headers that are approved to be copied as-is into a request, if they exist
        public static readonly string AUTHORIZATION_HEADER = "Authorization";
        public static readonly string CONTENT_TYPE_HEADER = "Content-Type";

        /// <summary>
        /// Millisecond ISO 8601 in UTC, e.g. 2020-01-02T03:04:05.678Z.
        /// </summary>
        public static readonly string ISO8601_STANDARD_FMT = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        /// <summary>
        /// Compact form used by signature version 4, e.g. 20200102T030405Z; the 'Z' is literal, so
        /// values must already be UTC.
        /// </summary>
        public static readonly string ISO8601_DATETIME_BASIC_FMT = "yyyyMMdd'T'HHmmss'Z'";
        public static readonly string ISO8601_DATE_BASIC_FMT = "yyyyMMdd";
    }
}
