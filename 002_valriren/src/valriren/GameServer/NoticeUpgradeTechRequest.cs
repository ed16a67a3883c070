/*
 * Sends an upgrade notice for a tech by category type and id, with no time field. It is the only
 * notice here whose reply returns something: an int id.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class NoticeUpgradeTechRequest : GameCommand<NoticeUpgradeTechResponse>
	{
		protected override string CommandName
		{
			get { return "armory-notice-upgrade-tech"; }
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
	}

	public class NoticeUpgradeTechResponse : GameCommandResponse
	{
		public int id { get; set; }
	}
}
