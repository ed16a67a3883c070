/*
 * Response type for the save-setting command; it adds nothing to GameCommandResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class SavePlayerSettingResponse : GameCommandResponse
	{
	}
}
