/*
 * Response type for the cancel-unit command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUnitResponse : GameCommandResponse
	{
	}
}
