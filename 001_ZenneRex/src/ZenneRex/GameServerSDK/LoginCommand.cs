/*
 * A login request with the fixed address "/login", outside the "/game" prefix that game commands
 * use, and the response it expects.
 */
using ZenneRex.EasyJson;

namespace ZenneRex.GameServerSDK
{
    public sealed class LoginRequest : IRequest<LoginResponse>
    {
        [EasyJsonExclude]
        public string RelativeURL => "/login";

        public string token { get; set; }
    }

    public sealed class LoginResponse
    {
        public string        session     { get; set; }
        public string        name        { get; set; }
        public int           playerState { get; set; }
        public EasyJsonData playerData  { get; set; }
    }
}
