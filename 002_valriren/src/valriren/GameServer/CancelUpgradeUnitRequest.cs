/*
 * Cancels an armory unit upgrade for the given unit type id and sends a Balance object with it.
 * The reply adds no fields beyond GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUpgradeUnitRequest : GameCommand<CancelUpgradeUnitResponse>
	{
		protected override string CommandName
		{
			get { return "armory-cancel-upgrade-unit"; }
		}

		/// <summary>
		/// 兵种id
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

	public class CancelUpgradeUnitResponse : GameCommandResponse
	{
	}
}
