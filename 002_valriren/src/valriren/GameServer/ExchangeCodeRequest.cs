/*
 * Sends a code string under exchange.code and receives a diamond count as an int in the reply.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ExchangeCodeRequest : GameCommand<ExchangeCodeResponse>
	{
		protected override string CommandName
		{
			get { return "exchange.code"; }
		}

		public string code
		{
			get;
			set;
		}
	}

	public class ExchangeCodeResponse : GameCommandResponse
	{
		public int diamond
		{
			get;
			set;
		}
	}
}
