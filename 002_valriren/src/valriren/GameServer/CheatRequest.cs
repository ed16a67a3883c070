/*
 * Sends a free-form command string with a list of untyped object parameters under the command name
 * cheat. The result comes back as loosely typed EasyJsonData.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class CheatRequest : GameCommand<CheatResponse>
	{
		protected override string CommandName
		{
			get { return "cheat"; }
		}

		public string command { get; set; }

		public System.Collections.Generic.List<object> parameters { get; set; }
	}

	public class CheatResponse : GameCommandResponse
	{
		public ZenneRex.EasyJson.EasyJsonData result { get; set; }
	}
}
