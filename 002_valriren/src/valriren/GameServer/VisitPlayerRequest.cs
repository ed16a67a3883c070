/*
 * Looks up another player by a playerId string, unlike ScoutPlayerRequest, which uses a landId. It
 * returns that player's Base, team leaders and unit info.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;

namespace valriren.GameServer
{
    public class VisitPlayerRequest : GameCommand<VisitPlayerResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.VisitPlayer"; }
        }

        /// <summary>
        /// Null if unset; a string, unlike the int ids used by most commands here.
        /// </summary>
        public string playerId
        {
            get; set;
        }
    }

    public class VisitPlayerResponse : GameCommandResponse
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
    }
}
