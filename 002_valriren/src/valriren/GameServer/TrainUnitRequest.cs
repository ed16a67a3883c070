/*
 * Game command that sends a team leader ID, a unit ID and a Balance record, and is answered by
 * TrainUnitResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class TrainUnitRequest : GameCommand<TrainUnitResponse>
	{
		protected override string CommandName { get { return "TeamLeader.TrainUnit"; } }
		public int teamLeaderId { get; set; }
		public int unitId { get; set; }
		public Balance balance { get; set; }
	}
}
