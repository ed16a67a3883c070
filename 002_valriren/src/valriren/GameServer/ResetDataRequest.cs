/*
 * Game command with no fields beyond its name, answered by ResetDataResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class ResetDataRequest : GameCommand<ResetDataResponse>
	{
		protected override string CommandName { get { return "Player.ResetData"; } }
	}
}
