// Stand-in for Unity's SystemInfo: answers from this machine; the device id is a stable hash of its name.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_deviceUniqueIdentifier;

        /// <summary>The SHA-1 of the machine name in lower-case hex, so it stays the same across runs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceUniqueIdentifier == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                    s_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_deviceUniqueIdentifier;
            }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }
}
