/*
 * Requests the invasion list from matchmaking with no parameters and gets back a list of Opponent
 * objects.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class GetInvasionsRequest : GameCommand<GetInvasionsResponse>
	{
		protected override string CommandName
		{
			get { return "MatchMaking.GetInvasions"; }
		}
	}

	public class GetInvasionsResponse : GameCommandResponse
	{
		public List<Models.Opponent> opponents
		{
			get; set;
		}
	}
}
