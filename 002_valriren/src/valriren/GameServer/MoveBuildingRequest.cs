/*
 * Moves one building, named by baseId, id and index, to a new x and y. The reply adds no fields
 * beyond GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class MoveBuildingRequest : GameCommand<MoveBuildingResponse>
    {
        protected override string CommandName
        {
            get { return "base-move-building"; }
        }

        public int baseId
        {
            get; set;
        }

        public int id
        {
            get; set;
        }

        public int index
        {
            get; set;
        }

        /// <summary>
        /// An unset coordinate reads as 0, the same as a real 0.
        /// </summary>
        public int x
        {
            get; set;
        }

        public int y
        {
            get; set;
        }
    }

    public class MoveBuildingResponse : GameCommandResponse
    {
    }
}
