/*
 * Plain holder for a full Player record, exposed as playerData.
 */
using UnityEngine;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
	public class UnderAttackFinished
	{
		public UnderAttackFinished()
		{
		}

		public Models.Player playerData {
			get;
			set;
		}
	}
}
