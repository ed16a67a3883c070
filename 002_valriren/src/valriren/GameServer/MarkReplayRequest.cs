/*
 * Game command that sends one replay ID string and is answered by MarkReplayResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class MarkReplayRequest : GameCommand<MarkReplayResponse>
	{
		protected override string CommandName { get { return "09-25.MarkReplay"; } }
		public string id { get; set; }
	}
}
