/*
 * Response type for the unit-training-finished command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UnitTrainingFinishedResponse : GameCommandResponse
	{
	}
}
