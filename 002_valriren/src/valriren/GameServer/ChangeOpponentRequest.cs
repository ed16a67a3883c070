/*
 * Asks matchmaking for a different opponent by sending a PositionInfo. The reply carries a single
 * Opponent rather than a list.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class ChangeOpponentRequest : GameCommand<ChangeOpponentResponse>
    {
        protected override string CommandName
        {
            get { return "MatchMaking.ChangeOpponent"; }
        }

        public PositionInfo position
        {
            get; set;
        }
    }

    public class ChangeOpponentResponse : GameCommandResponse
    {
        public Opponent opponent
        {
            get; set;
        }
    }
}
