/*
 * Requests a player's defense by a playerId string. The caller picks TDefenseData, and the reply's
 * defense property has that same type, so no cast is needed when reading it.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class RaidPlayer<TDefenseData> : GameCommand<RaidPlayerResponse<TDefenseData>>
    {
        protected override string CommandName
        {
            get { return "09-16.RaidPlayer"; }
        }

        public string playerId
        {
            get; set;
        }
    }

    public class RaidPlayerResponse<TDefenseData> : GameCommandResponse
    {
        public TDefenseData defense
        {
            get; set;
        }
    }
}
