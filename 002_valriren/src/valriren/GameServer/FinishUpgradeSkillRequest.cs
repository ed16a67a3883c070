/*
 * Finishes an armory skill upgrade for the given skill id, sending a Balance object and a time.
 * The reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class FinishUpgradeSkillRequest : GameCommand<FinishUpgradeSkillResponse>
	{
		protected override string CommandName
		{
			get { return "armory-finish-upgrade-skill"; }
		}

		/// <summary>
		/// 技能id
		/// </summary>
		public int id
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

	public class FinishUpgradeSkillResponse : GameCommandResponse
	{
	}
}
