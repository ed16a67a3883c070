/*
 * Response type for the train-by-default command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class TrainUnitsByDefaultResponse : GameCommandResponse
	{
	}
}
