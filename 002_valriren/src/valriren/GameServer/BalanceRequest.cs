/*
 * Sends a Balance object under the command name balance-check. It receives back a string result
 * whose contents these classes do not define.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class BalanceRequest : GameCommand<BalanceResponse>
	{
		protected override string CommandName
		{
			get { return "balance-check"; }
		}

		public Balance balance
		{
			get;
			set;
		}
	}

	public class BalanceResponse : GameCommandResponse
	{
		public string result
		{
			get;
			set;
		}
	}
}
