/*
 * Response type for the mark-replay command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class MarkReplayResponse : GameCommandResponse
	{
	}
}
