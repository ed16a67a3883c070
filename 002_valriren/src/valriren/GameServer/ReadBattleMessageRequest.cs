/*
 * Game command that identifies a battle message by integer ID and type and is answered by a
 * response that carries a Balance.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class ReadBattleMessageRequest : GameCommand<ReadBattleMessageResponse>
	{
		protected override string CommandName { get { return "Message.ReadBattleMessage"; } }
		public int id { get; set; }
		public int type { get; set; }
	}
}
