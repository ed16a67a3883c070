/*
 * Scouts the player on the land given by landId. The reply bundles that player's Base, team
 * leaders, unit and trap info, Rewards, a time and a PlayerInfo for the invader.
 * VisitPlayerResponse has the first three of these, but not traps, rewards, time or invader info.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;
using System;

namespace valriren.GameServer
{
    public class ScoutPlayerRequest : GameCommand<ScoutPlayerResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.ScoutPlayer"; }
        }

        public int landId
        {
            get; set;
        }
    }

    public class ScoutPlayerResponse : GameCommandResponse
    {
        public Base playerBase
        {
            get; set;
        }

        public List<Models.TeamLeader> teamLeaders
        {
            get; set;
        }

        public List<UnitInfo> units
        {
            get; set;
        }

		public List<TrapInfo> traps
		{
			get; set;
		}
		
        public Rewards rewards
        {
            get; set;
        }

        public DateTime time
        {
            get; set;
        }

        public PlayerInfo invaderInfo
        {
            get; set;
        }
    }
}
