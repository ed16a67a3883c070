/*
 * Sends a level and a defense payload whose type the caller chooses, following the same
 * TDefenseData pattern as RaidPlayer. Its reply, however, is not generic and adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class UpdateDefense<TDefenseData> : GameCommand<UpdateDefenseResponse>
    {
        protected override string CommandName
        {
            get { return "09-16.UpdateDefense"; }
        }

        public int level
        {
            get; set;
        }

        public TDefenseData defense
        {
            get; set;
        }
    }

    public class UpdateDefenseResponse : GameCommandResponse
    {
    }
}
