/*
 * Requests the leaderboard with no parameters and receives the players as a list of PlayerInfo.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class GetLeaderboardRequest : GameCommand<GetLeaderboardResponse>
	{
		protected override string CommandName
		{
			get { return "Invasion.GetLeaderboard"; }
		}
	}

	public class GetLeaderboardResponse : GameCommandResponse
	{
		public List<PlayerInfo> players
		{
			get; set;
		}
	}
}
