/*
 * Game command that sends a PlayerSetting record under the name Player.SaveSetting and is answered
 * by SavePlayerSettingResponse.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class SavePlayerSettingRequest : GameCommand<SavePlayerSettingResponse>
	{
		protected override string CommandName { get { return "Player.SaveSetting"; } }
		public Models.PlayerSetting setting { get; set; }
	}
}
