/*
 * Defines an analytics sender that reports each send as a ResultType and exposes the largest data
 * size it accepts.
 */
namespace ZenneRex.DataAnalytics.Client
{
    public interface IAnalyticsService
    {
        ResultType SendData(byte[] data);
        int MaxDataSize { get; }
    }

    public enum ResultType
    {
        OK = 0,
        Retry = 1,
        NetworkError = 2,
        InvalidRequest = 3,
        InvalidAuthentication = 4,
        ServiceError = 5,
        Timeout = 6,
        Unknown = 7
    }
}
