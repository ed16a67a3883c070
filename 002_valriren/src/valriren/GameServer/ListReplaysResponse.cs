/*
 * Response to the list-replays command, carrying a type number and a list of ReplayInfo entries.
 */
using ZenneRex.GameServerSDK;
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ListReplaysResponse : GameCommandResponse
	{
		public int type { get; set; }
		public List<ReplayInfo> replays { get; set; }
	}
}
