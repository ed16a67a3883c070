/*
 * Requests opponents from matchmaking with no parameters. The reply has the same shape as
 * GetInvasionsResponse: a list of Opponent objects.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class GetOpponentsRequest : GameCommand<GetOpponentsResponse>
	{
		protected override string CommandName
		{
			get { return "MatchMaking.GetOpponents"; }
		}
	}

	public class GetOpponentsResponse : GameCommandResponse
	{
		public List<Models.Opponent> opponents
		{
			get; set;
		}
	}
}
