/*
 * Starts an armory skill upgrade for the given skill id, with an instant flag, a Balance object
 * and a time. The reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeSkillRequest : GameCommand<UpgradeSkillResponse>
	{
		protected override string CommandName
		{
			get { return "armory-upgrade-skill"; }
		}

		/// <summary>
		/// 技能id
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

	public class UpgradeSkillResponse : GameCommandResponse
	{
	}
}
