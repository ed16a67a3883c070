/*
 * Starts upgrading one building named by baseId, id and index, with an instant flag, a cost list,
 * a diamond amount and a time. Unlike AddBuildingRequest, it has no x or y.
 */
using System;
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeBuildingRequest : GameCommand<UpgradeBuildingResponse>
	{
		protected override string CommandName
		{
			get { return "base-upgrade-building"; }
		}

		public int baseId
		{
			get;
			set;
		}

		public int id
		{
			get;
			set;
		}

		public int index
		{
			get;
			set;
		}

		public bool instant
		{
			get;
			set;
		}

		public List<int> cost
		{
			get;
			set;
		}

		public int diamond
		{
			get;
			set;
		}

		public DateTime time
		{
			get;
			set;
		}
	}

	public class UpgradeBuildingResponse : GameCommandResponse
	{
	}
}
