/*
 * Sends an upgrade notice for the given unit type id with a time. It carries no Balance, and the
 * reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class NoticeUpgradeUnitRequest : GameCommand<NoticeUpgradeUnitResponse>
	{
		protected override string CommandName
		{
			get { return "armory-notice-upgrade-unit"; }
		}

		/// <summary>
		/// 兵种id
		/// </summary>
		public int id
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

	public class NoticeUpgradeUnitResponse : GameCommandResponse
	{
	}
}
