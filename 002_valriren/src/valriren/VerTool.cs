/*
 * Provides static helpers for resource updates: reporting the network type, hashing files with MD5
 * for comparison against index hashes, and producing a whole-second timestamp.
 */
using System;
using System.IO;

using System.Security.Cryptography;
using UnityEngine;

namespace valriren
{
    public class VerTool
    {

        /// <summary>
        /// Any other reachability, including no connection, maps to NONE.
        /// </summary>
        public static NetWorkType CheckNetWork()
        {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                return NetWorkType.WIFI;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return NetWorkType.Cellular;
            }

            return NetWorkType.NONE;
        }

		/// <summary>
		/// Returns the 32-character lowercase hex digest, the form compared with index hashes, by
		/// stripping the dashes from BitConverter's output. A missing file gives an empty string.
		/// </summary>
		public static string FetchMD5(string FilePath) {
			if (!File.Exists (FilePath)) {
				return string.Empty;
			}
			FileStream file = new FileStream (FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			MD5 md5 = new MD5CryptoServiceProvider ();
			byte[] retVal = md5.ComputeHash (file);
			string tmp = null;
			tmp = BitConverter.ToString (retVal);
			tmp = tmp.Replace ("-", string.Empty);
			file.Close ();
			return tmp.ToLower ();
		}

		public static bool UncompressFile(string FilePath) {
            return true;
		}

        public static long NowTicks()
        {
            DateTime dd = System.DateTime.Now;
            // Converts to UTC ticks, subtracts a fixed offset and divides by 10,000,000 ticks per
            // second, truncating to whole seconds.
            return (dd.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        }
   
    }
}
