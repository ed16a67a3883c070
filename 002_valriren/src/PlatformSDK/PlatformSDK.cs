/*
 * Login result payloads: a failure carries an error code and a message, and a success carries user
 * and session ids.
 */
namespace PlatformSDK
{
    public enum PlatformErrorCode
    {
        SDK_COMMON_ERROR = 0
    }

    public struct PlatformLoginFailed
    {
        public PlatformErrorCode code;
        public string message;
    }

    public struct PlatformLoginSuccessful
    {
        public string UserId;
        public string SessionId;
    }
}
