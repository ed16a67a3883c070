/*
 * Takes no parameters and returns the lands that can be invaded, plus a DateTime for the next
 * possible invasion.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;
using System;

namespace valriren.GameServer
{
	/// <summary>
	/// 在冲击界面打开时请求，不用重复请求
	/// </summary>
	public class GetPossibleInvasionsRequest : GameCommand<GetPossibleInvasionsResponse>
	{
		protected override string CommandName
		{
			get { return "Invasion.GetPossibleInvasions"; }
		}
	}

	public class GetPossibleInvasionsResponse : GameCommandResponse
	{
		public List<Land> invasions
		{
			get; set;
		}

        /// <summary>
        /// Written with the full System prefix even though System is imported; it is
        /// DateTime.MinValue when not set.
        /// </summary>
        public System.DateTime nextPossibleInvasion
        {
            get; set;
        }
	}
}
