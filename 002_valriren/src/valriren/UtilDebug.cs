using System;
using UnityEngine;

namespace valriren
{
    public static class UtilDebug
    {
        /// <summary>
        /// Opens the device's mail app with a new mail of this subject and body, for the player to
        /// send to support.
        /// </summary>
        public static void SendEmail(string subject, string body)
        {
            Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
