/*
 * Response type for the add-replay command; it adds no fields to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class AddReplayResponse : GameCommandResponse
	{
	}
}
