/*
 * Response type for the finish-units command; it adds no fields to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class FinishUnitsResponse : GameCommandResponse
	{
	}
}
