/*
 * Game command that asks for replays of one integer type and is answered by ListReplaysResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class ListReplaysRequest : GameCommand<ListReplaysResponse>
	{
		protected override string CommandName { get { return "09-25.ListReplays"; } }
		public int type { get; set; }
	}
}
