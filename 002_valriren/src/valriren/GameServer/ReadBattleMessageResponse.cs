/*
 * Response to reading a battle message, carrying one Balance record.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ReadBattleMessageResponse : GameCommandResponse
	{
		public Balance balance { get; set; }
	}
}
