/*
 * Game command with no fields beyond its command name, answered by UnitTrainingFinishedResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class UnitTrainingFinishedRequest : GameCommand<UnitTrainingFinishedResponse>
	{
		protected override string CommandName { get { return "TeamLeader.UnitTrainingFinished"; } }
	}
}
