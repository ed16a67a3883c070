/*
 * Sends an upgrade notice for the given skill id with a time. Unlike the other skill commands, it
 * carries no Balance.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class NoticeUpgradeSkillRequest : GameCommand<NoticeUpgradeSkillResponse>
	{
		protected override string CommandName
		{
			get { return "armory-notice-upgrade-skill"; }
		}

		/// <summary>
		/// 技能id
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

	public class NoticeUpgradeSkillResponse : GameCommandResponse
	{
	}
}
