/*
 * Starts an armory trap upgrade for the given trap id, with an instant flag, a Balance object and
 * a time. The reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeTrapRequest : GameCommand<UpgradeTrapResponse>
	{
		protected override string CommandName
		{
			get { return "armory-upgrade-trap"; }
		}

		/// <summary>
		/// 陷阱id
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

	public class UpgradeTrapResponse : GameCommandResponse
	{
	}
}
