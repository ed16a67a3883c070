/*
 * Game command that sends a team leader's ID with a replacement list of default units, each an ID
 * and a count.
 */
using ZenneRex.GameServerSDK;
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ChangeDefaultUnitsRequest : GameCommand<ChangeDefaultUnitsResponse>
	{
		protected override string CommandName { get { return "TeamLeader.ChangeDefaultUnits"; } }
		public int teamLeaderId { get; set; }
		public List<TeamLeaderDefaultUnit> defaultUnits { get; set; }
	}
}
