/*
 * Cancels an armory trap upgrade for the given trap id and sends a Balance object with it. The
 * reply adds no fields beyond GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUpgradeTrapRequest : GameCommand<CancelUpgradeTrapResponse>
	{
		protected override string CommandName
		{
			get { return "armory-cancel-upgrade-trap"; }
		}

		/// <summary>
		/// 陷阱id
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

	public class CancelUpgradeTrapResponse : GameCommandResponse
	{
	}
}
