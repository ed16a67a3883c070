/*
 * Holds static version and path settings: the platform-specific location of the game config file,
 * the current game version, the last stored server config and the persistent asset directory.
 * PersistentDataPath creates that directory the first time it is read, and the local resource
 * index file lives inside it.
 */
using System.IO;

using System.Security.Cryptography;
using UnityEngine;

namespace valriren
{
public class ServerConfigInfo
{

    public string version;
    public string build;
    public string type;
    public string channel;
    public string res;
    public string package;
}


    public class VerConfig
    {
        /// <summary>
        /// Cleared after the first directory check, so later reads skip the filesystem.
        /// </summary>
        public static  bool JudgeDirectory = true;

        /// <summary>
        /// This initializer reads PersistentDataPath, so the assets directory is created when
        /// VerConfig is first used.
        /// </summary>
        public static string LocalResIndex = PersistentDataPath + "/resindex.zennerex";
        public const string CDNCHOOSE = "CDNSERVER";

        private static ServerConfigInfo serverConfig = new ServerConfigInfo();
      
        /// <summary>
        /// iOS and Android get their own folders; every other platform, the editor included, uses
        /// the mac path.
        /// </summary>
        public static string GameConfig_URL
        {
            get
            {   string url = "http://res.example/k9";
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return url + "/ios/GameConfig.zennerex";
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    return url + "/android/GameConfig.zennerex";
                }

                return url + "/mac/GameConfig.zennerex";
            }
        }

        public static string GameVersion { get { return UGUnityPlugins.GameShortVersion(); } }

        /// <summary>
        /// Replaced as a whole object; it starts as an empty ServerConfigInfo with null fields.
        /// </summary>
        public static ServerConfigInfo ServerConfig { get { return serverConfig; } set { serverConfig = value; } }
   

        public static string PersistentDataPath
        {
            get
            {
                string path = Application.persistentDataPath + "/assets";
                if (JudgeDirectory)
                {
                    JudgeDirectory = false;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                return path;
            }
        }

    }
}
