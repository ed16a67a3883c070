/*
 * Cancels a building still being added, naming it by baseId, id and index, and lists returned
 * amounts as ints. The reply has no fields of its own.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class CancelAddBuildingRequest : GameCommand<CancelAddBuildingResponse>
    {
        protected override string CommandName
        {
            get { return "base-cancel-add-building"; }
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
        /// Null unless the caller assigns it.
        /// </summary>
        public List<int> returned
        {
            get; set;
        }
    }

    public class CancelAddBuildingResponse : GameCommandResponse
    {
    }
}
