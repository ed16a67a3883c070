/*
 * Finishes an armory tech upgrade for a category type and tech id, with a Balance object and a
 * time. The type is 0 if unset, not 1, and the reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class FinishUpgradeTechRequest : GameCommand<FinishUpgradeTechResponse>
	{
		protected override string CommandName
		{
			get { return "armory-finish-upgrade-tech"; }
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

	public class FinishUpgradeTechResponse : GameCommandResponse
	{
	}
}
