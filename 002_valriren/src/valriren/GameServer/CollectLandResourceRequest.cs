/*
 * Collects land resources of the given type at a given time and returns a list of LandResourceInfo
 * entries. Note that type defaults to 0 when unset, not to -1.
 */
using System;
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class CollectLandResourceRequest : GameCommand<CollectLandResourceResponse>
	{
		protected override string CommandName
		{
			get { return "land-collect-resource"; }
		}

		/// <summary>
		/// 收集类型 -1-全部
		/// </summary>
		public int type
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

	public class CollectLandResourceResponse : GameCommandResponse
	{
		public List<LandResourceInfo> landResourceInfos
		{
			get;
			set;
		}
	}
}
