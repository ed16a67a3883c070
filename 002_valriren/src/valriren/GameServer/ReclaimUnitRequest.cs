/*
 * Game command that names a team leader and a unit by ID and is answered by ReclaimUnitResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class ReclaimUnitRequest : GameCommand<ReclaimUnitResponse>
	{
		protected override string CommandName { get { return "TeamLeader.ReclaimUnit"; } }
		public int teamLeaderId { get; set; }
		public int unitId { get; set; }
	}
}
