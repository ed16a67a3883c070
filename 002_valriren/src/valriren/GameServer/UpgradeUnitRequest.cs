/*
 * Starts an armory unit upgrade for the given unit type id, with an instant flag, a Balance object
 * and a time. The reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeUnitRequest : GameCommand<UpgradeUnitResponse>
	{
		protected override string CommandName
		{
			get { return "armory-upgrade-unit"; }
		}

		/// <summary>
		/// 兵种id
		/// </summary>
		public int id
		{
			get;
			set;
		}

		public bool instant
		{
			get;
			set;
		}

		public Balance balance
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

	public class UpgradeUnitResponse : GameCommandResponse
	{
	}
}
