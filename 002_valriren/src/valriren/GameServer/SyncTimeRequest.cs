/*
 * Takes no parameters and returns a single DateTime named time, which is DateTime.MinValue if not
 * set.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class SyncTimeRequest : GameCommand<SyncTimeResponse>
	{
		protected override string CommandName
		{
			get { return "sync-time"; }
		}
	}

	public class SyncTimeResponse : GameCommandResponse
	{
		public DateTime time
		{
			get;
			set;
		}
	}
}
