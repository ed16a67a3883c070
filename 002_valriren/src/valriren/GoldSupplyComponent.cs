using UnityEngine;
using valriren;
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
