/*
 * Sends an upgrade notice for the given trap id with a time. It carries no Balance, and the reply
 * adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class NoticeUpgradeTrapRequest : GameCommand<NoticeUpgradeTrapResponse>
	{
		protected override string CommandName
		{
			get { return "armory-notice-upgrade-trap"; }
		}

		/// <summary>
		/// 陷阱id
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

	public class NoticeUpgradeTrapResponse : GameCommandResponse
	{
	}
}
