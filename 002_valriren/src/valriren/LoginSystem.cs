/*
 * Login state, login callback, identity kind and network kind; LoginCallback passes a success flag
 * together with a message.
 */
using UnityEngine;

namespace valriren
{
    public enum LoginState
    {
        Logout,
        Logining,
        Logined,
        LoginFailed,
        Relogin,
    }

    public delegate void LoginCallback(bool success, string message);

    public enum UserIdentityType
    {
        Anonymous = 0,
        Device,
        GameCenter,
        FaceBook,
        Twitter,
        GooglePlay,
    }

    public enum NetWorkType
    {
        /// <summary>
        /// WIFI is 0 and Cellular is 1, so NONE is 2 rather than 0.
        /// </summary>
        WIFI=0,
        Cellular,
        NONE
    }
} // namespace valriren
