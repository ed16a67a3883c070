/*
 * Game command that sends only a team leader ID and is answered by UpgradeTeamLeaderResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class UpgradeTeamLeaderRequest : GameCommand<UpgradeTeamLeaderResponse>
	{
		protected override string CommandName { get { return "TeamLeader.UpgradeTeamLeader"; } }
		public int teamLeaderId { get; set; }
	}
}
