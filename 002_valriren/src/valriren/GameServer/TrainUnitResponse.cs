/*
 * Response type for the train-unit command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class TrainUnitResponse : GameCommandResponse
	{
	}
}
