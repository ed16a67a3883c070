/*
 * Starts an armory tech upgrade for a category type and tech id, with an instant flag, a Balance
 * object and a time. The type is 0 if unset, not 1.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UpgradeTechRequest : GameCommand<UpgradeTechResponse>
	{
		protected override string CommandName
		{
			get { return "armory-upgrade-tech"; }
		}

		/// <summary>
		/// 类别：1-英雄
		/// </summary>
		public int type
		{
			get;
			set;
		}

		/// <summary>
		/// 科技id
		/// </summary>
		public int id
		{
			get;
			set;
		}

		public bool instant
		{
			get;
			set;
		}

		public Balance balance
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

	public class UpgradeTechResponse : GameCommandResponse
	{
	}
}
