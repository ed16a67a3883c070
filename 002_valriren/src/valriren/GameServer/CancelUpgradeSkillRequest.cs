/*
 * Cancels an armory skill upgrade for the given skill id and sends a Balance object with it. The
 * reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUpgradeSkillRequest : GameCommand<CancelUpgradeSkillResponse>
	{
		protected override string CommandName
		{
			get { return "armory-cancel-upgrade-skill"; }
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
	}

	public class CancelUpgradeSkillResponse : GameCommandResponse
	{
	}
}
