/*
 * Generic server command whose response carries a defense payload of the caller-chosen type
 * TDefenseData.
 */
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class GetDefense<TDefenseData> : GameCommand<GetDefenseResponse<TDefenseData> >
	{
		protected override string CommandName { get { return "09-16.GetDefense"; } }
	}
	
	public class GetDefenseResponse<TDefenseData> : GameCommandResponse
	{
		public TDefenseData defense { get; set; }
	}
}
