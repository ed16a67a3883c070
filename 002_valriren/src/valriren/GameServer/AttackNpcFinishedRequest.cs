/*
 * Reports the end of a battle on an NPC land. It sends the land id, the team leaders that fought,
 * the battle duration, the outcome and a reward multiplier, and gets back a Rewards object.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;

namespace valriren.GameServer
{
    public class AttackNpcFinishedRequest : GameCommand<AttackNpcFinishedResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.AttackNpcFinished"; }
        }

        public int landId
        {
            get; set;
        }

        public List<BattledTeamLeader> battledTeamLeaders
        {
            get; set;
        }

        public int battleDuration
        {
            get; set;
        }

        public bool victory
        {
            get; set;
        }

        public int result
        {
            get; set;
        }

		/// <summary>
		/// A float, so fractional values such as 1.5 fit; it is 0 when unset.
		/// </summary>
		public float rewardMultiply
		{
			get; set;
		}
    }

    public class AttackNpcFinishedResponse : GameCommandResponse
    {
        public Rewards rewards
        {
            get; set;
        }
    }
}
