/*
 * Finishes adding a building named by baseId, id and index, with a diamond amount and a time. The
 * reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class FinishAddBuildingRequest : GameCommand<FinishAddBuildingResponse>
    {
        protected override string CommandName
        {
            get { return "base-finish-add-building"; }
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
        /// An int, so an unset value reads the same as an explicit 0.
        /// </summary>
        public int diamond
        {
            get; set;
        }

        public DateTime time
        {
            get; set;
        }
    }

    public class FinishAddBuildingResponse : GameCommandResponse
    {
    }
}
