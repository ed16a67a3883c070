/*
 * Response type for the upgrade command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeTeamLeaderResponse : GameCommandResponse
	{
	}
}
