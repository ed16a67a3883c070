/*
 * Holds a server error's ret, type and message, and maps the type string onto GameServerErrorCode
 * by enum name.
 */
using System;
using ZenneRex.EasyJson;

namespace ZenneRex.GameServerSDK
{
    public class GameServerError
    {
        [EasyJsonExclude]
        public GameServerErrorCode ErrorCode => ParseErrorCode(type);

        public int ret { get; set; }

        public string type { get; set; }

        public string message { get; set; }

        private static GameServerErrorCode ParseErrorCode(string s)
        {
            // A null, empty or unmatched type string falls back to Unkown instead of throwing.
            if (string.IsNullOrEmpty(s))
            {
                return GameServerErrorCode.Unkown;
            }

            try
            {
                return (GameServerErrorCode) Enum.Parse(typeof(GameServerErrorCode), s);
            }
            catch (ArgumentException)
            {
                return GameServerErrorCode.Unkown;
            }
        }
    }
}
