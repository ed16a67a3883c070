/*
 * Cancels an armory tech upgrade named by a category type and a tech id, with a Balance object.
 * The type is 0 when unset, which is not the listed value 1, and the reply adds no fields.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CancelUpgradeTechRequest : GameCommand<CancelUpgradeTechResponse>
	{
		protected override string CommandName
		{
			get { return "armory-cancel-upgrade-tech"; }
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
	}

	public class CancelUpgradeTechResponse : GameCommandResponse
	{
	}
}
