/*
 * Resets levels under Level.ResetLevels with no parameters. The reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class ResetLevelsRequest : GameCommand<ResetLevelsResponse>
	{
		protected override string CommandName
		{
			get { return "Level.ResetLevels"; }
		}
	}

	public class ResetLevelsResponse : GameCommandResponse
	{
	}
}
