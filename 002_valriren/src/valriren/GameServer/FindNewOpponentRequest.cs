/*
 * Asks for a new opponent for the land given by landId. The reply's opponent property is a Land,
 * not an Opponent as in the matchmaking replies.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class FindNewOpponentRequest : GameCommand<FindNewOpponentResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.FindNewOpponent"; }
        }

        public int landId
        {
            get; set;
        }
    }

    public class FindNewOpponentResponse : GameCommandResponse
    {
        public Land opponent
        {
            get; set;
        }
    }
}
