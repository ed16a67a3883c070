/*
 * Mission condition that compares the number of units owned by a camp's player against count,
 * using the selected comparison. The player is resolved from the camp name at init, and Text shows
 * the live unit count.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Unit")]
	[Name("Check Player Units")]
	public class CheckPlayerUnits:CheckMissionBase
	{
		public SiegeCamp camp;                                 
		public int count = 1;                                                  
		public SiegeCompratisonTypes compareType = SiegeCompratisonTypes.Equal;

		protected Player player;
		
		protected override string info
		{
			get
			{
				return "<color=#008080ff>Units Alive</color>[<color=#ffa500ff><i>"+camp+"</i></color>]"
					+SiegeCompratison.ToFriendlyString(compareType)
					+" [<color=#00ff00ff>"+count+"</color>]";
			}
		}

		protected override bool DoCheck()
		{
			// For example, count 0 with Equal holds once the player's unit list is empty.
			return SiegeCompratison.Check<int>(compareType,player.playerUnits.Count,count);
		}
		protected void OnDestroy()
		{
		}

		protected override string OnInit()
		{
			player = PlayerManager.GetPlayer(camp.ToString());
			return base.OnInit();
		}

		public override string Text()
		{
			// Falls back to the plain text when no player matched the camp.
			if (player)
			{
				return ColorText(text, player.playerUnits.Count.ToString());
			}
			return text;
		}
	}
}
