/*
 * Reports a lock-state change for one level, sending its levelId and the new state as a plain int
 * rather than a named type. The reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    /// <summary>
    /// 关卡锁状态变化（locked==>peace_allow or peace_ban==>locked)
    /// </summary>
    public class InvasionLevelStateChangedRequest : GameCommand<InvasionLevelStateChangedResponse>
    {
        protected override string CommandName
        {
            get { return "Level.InvasionLevelStateChanged"; }
        }

        public int levelId
        {
            get; set;
        }

        public int newState
        {
            get; set;
        }
    }

    public class InvasionLevelStateChangedResponse : GameCommandResponse
    {
    }
}
