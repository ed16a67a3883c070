// Stand-in for the Loginito account SDK: device login succeeds with a token made from the device id; Game Center is not available; the Cognito OpenID token comes from the session.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Loginito
{
    public static class LoginitoSettings
    {
        public static string Endpoint;
        public static string GameId;
    }

    public class LoginitoError
    {
        public LoginitoError(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class LoginWithDeviceRequest
    {
        public string DeviceId;
        public string OS;
        public string DeviceModel;

        /// <summary>
        /// A request for this device.
        /// </summary>
        public static LoginWithDeviceRequest Default
        {
            get
            {
                return new LoginWithDeviceRequest
                {
                    DeviceId = SystemInfo.deviceUniqueIdentifier,
                    OS = SystemInfo.operatingSystem,
                    DeviceModel = SystemInfo.deviceModel
                };
            }
        }
    }

    public class LoginWithDeviceResponse
    {
        public string SessionToken;
    }

    public class GameCenterLoginData
    {
    }

    public class LoginWithGameCenterRequest
    {
        public GameCenterLoginData LoginData;
    }

    public class LoginWithGameCenterResponse
    {
        public string SessionToken;
    }

    public class GetAWSCognitoOpenIdTokenRequest
    {
        /// <summary>
        /// Seconds the token stays valid.
        /// </summary>
        public int TokenDuration;
    }

    public class GetAWSCognitoOpenIdTokenResponse
    {
        public string IdentityId;
        public string Token;
    }

    /// <summary>
    /// There is no Game Center on this machine: generating its login data always fails.
    /// </summary>
    public static class GameCenterLogin
    {
        public static void GenerateLoginData(Action<GameCenterLoginData> onSuccess, Action<string> onError)
        {
            onError("Game Center is not available");
        }
    }

    /// <summary>
    /// Answers at once, through the callbacks.
    /// </summary>
    public static class LoginitoAPI
    {
        private static string s_SessionToken;

        public static bool IsLoggedIn
        {
            get { return s_SessionToken != null; }
        }

        /// <summary>
        /// Logs in with the session token made from the device id (the hex SHA-256 of it).
        /// </summary>
        public static void LoginWithDevice(LoginWithDeviceRequest request, Action<LoginWithDeviceResponse> onSuccess, Action<LoginitoError> onError)
        {
            if (string.IsNullOrEmpty(request.DeviceId))
            {
                onError(new LoginitoError("The device id is empty"));
                return;
            }
            s_SessionToken = Hash(request.DeviceId);
            onSuccess(new LoginWithDeviceResponse { SessionToken = s_SessionToken });
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginWithGameCenterResponse> onSuccess, Action<LoginitoError> onError)
        {
            onError(new LoginitoError("Game Center is not available"));
        }

        /// <summary>
        /// Gives the identity of the session (a GUID made from the session token) and a token
        /// "session.expiry" that holds until TokenDuration seconds from now (Unix seconds).
        /// </summary>
        public static void GetAWSCognitoOpenIdToken(GetAWSCognitoOpenIdTokenRequest request, Action<GetAWSCognitoOpenIdTokenResponse> onSuccess, Action<LoginitoError> onError)
        {
            if (!IsLoggedIn)
            {
                onError(new LoginitoError("Not logged in"));
                return;
            }
            Guid identity = new Guid(Convert.FromHexString(s_SessionToken.Substring(0, 32)));
            long expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + request.TokenDuration;
            onSuccess(new GetAWSCognitoOpenIdTokenResponse
            {
                IdentityId = "local:" + identity,
                Token = s_SessionToken + "." + expiry
            });
        }

        private static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
