using System;
using System.Text;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Who the player is to the servers. The account is the device: its id and a secret made at
    /// the first start are kept in PlayerPrefs (SiegePrefs.Clear keeps them), and the login token
    /// is made from both. The display name is the player's own and is kept there too.
    /// </summary>
    public class UserIdentity
    {
        private const string kDeviceId = "ZenneRex.UserIdentity.DeviceId";
        private const string kSecret = "ZenneRex.UserIdentity.Secret";
        private const string kDisplayName = "ZenneRex.UserIdentity.DisplayName";

        /// <summary>
        /// The saved device id; this device's own id until one is saved.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                string deviceId = PlayerPrefs.GetString(kDeviceId);
                return string.IsNullOrEmpty(deviceId) ? SystemInfo.deviceUniqueIdentifier : deviceId;
            }
        }

        /// <summary>
        /// The saved secret; empty before the first start.
        /// </summary>
        public static string Secret
        {
            get { return PlayerPrefs.GetString(kSecret); }
        }

        public static void SaveSecret(string deviceId, string secret)
        {
            PlayerPrefs.SetString(kDeviceId, deviceId);
            PlayerPrefs.SetString(kSecret, secret);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// On the first start on this device (no secret yet) a secret is made and saved, and
        /// FirstLogin is true.
        /// </summary>
        public UserIdentity()
        {
            FirstLogin = string.IsNullOrEmpty(Secret);
            if (FirstLogin)
            {
                SaveSecret(DeviceId, Guid.NewGuid().ToString("N"));
            }
        }

        public bool FirstLogin { get; private set; }

        /// <summary>
        /// The account name, which the server uses as the player's id.
        /// </summary>
        public string Name
        {
            get { return DeviceId; }
        }

        /// <summary>
        /// The name shown to other players; the account name until the player sets one.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string name = PlayerPrefs.GetString(kDisplayName);
                return string.IsNullOrEmpty(name) ? Name : name;
            }
            set
            {
                PlayerPrefs.SetString(kDisplayName, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// "deviceId:secret" in base 64, the credentials of the game server login.
        /// </summary>
        public string LoginToken
        {
            get { return Convert.ToBase64String(Encoding.UTF8.GetBytes(DeviceId + ":" + Secret)); }
        }
    }
}
