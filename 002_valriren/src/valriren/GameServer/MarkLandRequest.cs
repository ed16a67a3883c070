/*
 * Marks the land with the given id under land-markland. The reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class MarkLandRequest : GameCommand<MarkLandResponse>
	{
		protected override string CommandName
		{
			get { return "land-markland"; }
		}

		public int id
		{
			get; set;
		}
	}

	public class MarkLandResponse : GameCommandResponse
	{
	}
}
