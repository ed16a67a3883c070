/*
 * Game command that sends only a team leader's ID and is answered by FinishUnitsResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class FinishUnitsRequest : GameCommand<FinishUnitsResponse>
	{
		protected override string CommandName { get { return "TeamLeader.FinishUnits"; } }
		public int teamLeaderId { get; set; }
	}
}
