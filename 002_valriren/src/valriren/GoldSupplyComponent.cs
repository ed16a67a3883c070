using UnityEngine;
using valriren;
using siege.net;
using LitJson;

namespace valriren
{
	/// <summary>
	/// The body is empty; the class adds nothing to PvpSyncBehaviour.
	/// </summary>
	public class GoldSupplyComponent : PvpSyncBehaviour
	{
	}
}
