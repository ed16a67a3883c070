/*
 * Defines a game command that sends one ReplayInfo under the name 09-25.AddReplay and is answered
 * by AddReplayResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class AddReplayRequest : GameCommand<AddReplayResponse>
	{
		protected override string CommandName { get { return "09-25.AddReplay"; } }
		public ReplayInfo replay { get; set; }
	}
}
