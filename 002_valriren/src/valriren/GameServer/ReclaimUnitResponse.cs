/*
 * Response type for the reclaim-unit command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ReclaimUnitResponse : GameCommandResponse
	{
	}
}
