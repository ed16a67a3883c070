/*
 * Game command that names a team leader and a unit by integer IDs and is answered by
 * CancelUnitResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class CancelUnitRequest : GameCommand<CancelUnitResponse>
	{
		protected override string CommandName { get { return "TeamLeader.CancelUnit"; } }
		public int teamLeaderId { get; set; }
		public int unitId { get; set; }
	}
}
