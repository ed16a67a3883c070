/*
 * Cancels an in-progress building upgrade named by baseId, id and index, with a time and a
 * returned list. The reply repeats the request's identifying fields and returned list, but not its
 * time.
 */
using System;
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUpgradeBuildingRequest : GameCommand<CancelUpgradeBuildingResponse>
	{
		protected override string CommandName
		{
			get { return "base-cancel-upgrade-building"; }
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

		public DateTime time
		{
			get;
			set;
		}

		public List<int> returned
		{
			get;
			set;
		}
	}

	public class CancelUpgradeBuildingResponse : GameCommandResponse
	{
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

		public List<int> returned
		{
			get;
			set;
		}
	}
}
