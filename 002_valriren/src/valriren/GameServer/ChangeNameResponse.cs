/*
 * Response type for the change-name command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ChangeNameResponse : GameCommandResponse
	{
	}
}
