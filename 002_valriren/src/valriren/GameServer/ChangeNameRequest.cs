/*
 * Game command that carries a single new name string and is answered by ChangeNameResponse.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class ChangeNameRequest : GameCommand<ChangeNameResponse>
	{
		protected override string CommandName { get { return "Player.ChangeName"; } }
		public string name { get; set; }
	}
}
