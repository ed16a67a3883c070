/*
 * Builds the request for the base-add-building command: a building in a base, its x and y
 * position, a cost list, a diamond amount, an instant flag and a time. The reply type adds nothing
 * beyond GameCommandResponse.
 */
using System;
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class AddBuildingRequest : GameCommand<AddBuildingResponse>
	{
		protected override string CommandName
		{
			get { return "base-add-building"; }
		}

		public int baseId
		{
			get;
			set;
		}

		/// <summary>
		/// 建筑类型
		/// </summary>
		public int id
		{
			get;
			set;
		}

		public int index
		{
			get;
			set;
		}

		/// <summary>
		/// Defaults to false unless set.
		/// </summary>
		public bool instant
		{
			get;
			set;
		}

		public int x
		{
			get;
			set;
		}

		public int y
		{
			get;
			set;
		}

		public List<int> cost
		{
			get;
			set;
		}

		public int diamond
		{
			get;
			set;
		}

		public DateTime time
		{
			get;
			set;
		}
	}

	public class AddBuildingResponse : GameCommandResponse
	{
	}
}
