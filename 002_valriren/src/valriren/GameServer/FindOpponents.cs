/*
 * Server command pair: the request sends count under the name in CommandName, and the response
 * carries a list of opponents with id, name and level.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class FindOpponents : GameCommand<FindOpponentsResponse>
	{
		protected override string CommandName { get { return "09-16.FindOpponents"; } }
		public int count { get; set; }		
	}
	
	public class FindOpponentsResponse : GameCommandResponse
	{
		public List<Opponent> opponents { get; set; }

	}

	public class Opponent
	{
		public string id { get; set; }
		public string name { get; set; }
		public int level { get; set; }
	}
}
