/*
 * Asks to attack the opponent on the land given by landId. The reply holds a single int state, and
 * its values are not named in these classes.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class AttackOpponentRequest : GameCommand<AttackOpponentResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.AttackOpponent"; }
        }

        public int landId
        {
            get; set;
        }
    }

    public class AttackOpponentResponse : GameCommandResponse
    {
        public int state
        {
            get; set;
        }
    }
}
