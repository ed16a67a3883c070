/*
 * Game command that sends only a team leader ID and is answered by TrainUnitsByDefaultResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class TrainUnitsByDefaultRequest : GameCommand<TrainUnitsByDefaultResponse>
	{
		protected override string CommandName { get { return "TeamLeader.TrainUnitsByDefault"; } }
		public int teamLeaderId { get; set; }
	}
}
