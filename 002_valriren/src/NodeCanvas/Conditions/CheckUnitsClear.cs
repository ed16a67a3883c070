/*
 * Mission condition that is true when the tagged player has no units still attached to a team. It
 * is checked only after the local player has put a team into battle. Pending reinforcements, or a
 * team still being put in, keep it false.
 */
using System.Collections.Generic;
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Name("Check Units Clear")]
	[Category("#Siege.Mission/Unit")]
	public class CheckUnitsClear : CheckMissionBase
	{
		protected string mPlayerTagStr;

		public PlayerTag mPlayerTag = PlayerTag.Player;
		private List<BaseUnit> mUnits;
		protected Player checkPlayer;

		protected override string info
		{
			get { return "<color=#008080ff>All Clear</color>[<color=#ffa500ff><i>"+mPlayerTag+"</i></color>]"; }
		}

		protected override bool DoCheck()
		{
			if (!PlayerManager.localPlayer || !PlayerManager.localPlayer.teamManager
                || !PlayerManager.localPlayer.teamManager.HasTeamPutInBattle)
			{
				return false;
			}
            if (checkPlayer == null)
            {
                // A tag with no matching player counts as already cleared.
                return true;
            }

            if (checkPlayer.CanAnyTeamLeaderReinforce() || checkPlayer.isTeamPuttingIn)
            {
                return false;
            }

			// Counts every registered Unit owned by this player that still has a team; units
			// without a team are ignored.
			mUnits = valriren.UnitManager.allUnits;
			int count = 0;
			for (int i = 0; i < mUnits.Count; i++)
			{
                Unit u = mUnits[i] as Unit;
				if (u != null && u.playerOwner == checkPlayer && u.Team != null)
				{
					count ++;
				}
			}
			return count == 0;
		}

		private bool Check(BaseUnit bu)
		{
			Unit u = bu as Unit;
			return u && u.IsTagOf(mPlayerTagStr) && u.Team != null;
		}

		protected override string OnInit()
		{
			mPlayerTagStr = mPlayerTag.ToString();
            checkPlayer = PlayerManager.GetPlayer(mPlayerTagStr);
			return base.OnInit();
		}

		public override string Text()
		{
			// Shows the size of the whole unit list from the last check, not only this player's
			// units. It is empty before the first check.
			return ColorText(text, mUnits==null?string.Empty:mUnits.Count.ToString());
		}
	}
}
