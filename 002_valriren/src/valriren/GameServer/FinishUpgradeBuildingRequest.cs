/*
 * Finishes a building upgrade by sending baseId, id, index, diamond and time. The reply carries
 * id, index and diamond, but not baseId or time.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class FinishUpgradeBuildingRequest : GameCommand<FinishUpgradeBuildingResponse>
    {
        protected override string CommandName
        {
            get { return "base-finish-upgrade-building"; }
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

        public int diamond
        {
            get; set;
        }

        public DateTime time
        {
            get; set;
        }
    }

    public class FinishUpgradeBuildingResponse : GameCommandResponse
    {
		public int id
		{
			get; set;
		}

		public int index
		{
			get; set;
		}

		/// <summary>
		/// Separate from the request's diamond field; nothing in these classes links the two.
		/// </summary>
		public int diamond
		{
			get; set;
		}
    }
}
