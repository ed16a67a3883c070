/*
 * Sets the outpost team of the base given by baseId to the OutpostTeam object sent; the type is
 * written as Models.OutpostTeam. The reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class ChangeOutpostTeamRequest : GameCommand<ChangeOutpostTeamResponse>
    {
        protected override string CommandName
        {
            get { return "base-change-outpost-team"; }
        }

        public int baseId
        {
            get; set;
        }

        public Models.OutpostTeam team
        {
            get; set;
        }
    }

    public class ChangeOutpostTeamResponse : GameCommandResponse
    {
    }
}
