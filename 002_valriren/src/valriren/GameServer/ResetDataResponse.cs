/*
 * Response to the reset-data command, carrying a full Player record.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ResetDataResponse : GameCommandResponse
	{
		public Models.Player data { get; set; }
	}
}
