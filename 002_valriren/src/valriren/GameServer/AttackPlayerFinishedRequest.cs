/*
 * Reports the end of an attack on another player's land and base. It sends the resource buildings
 * hit, the team leaders that fought, the duration, the outcome, a replay id and a time. The reply
 * returns Rewards and an AttackMessage.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;
using System;

namespace valriren.GameServer
{
    public class AttackPlayerFinishedRequest : GameCommand<AttackPlayerFinishedResponse>
    {
        protected override string CommandName
        {
            get { return "Invasion.AttackPlayerFinished"; }
        }

        public int landId
        {
            get; set;
        }

        public int baseId
        {
            get; set;
        }

        /// <summary>
        /// Stays null unless the caller assigns a list; on this object a null list and an empty
        /// list are different values.
        /// </summary>
        public List<AttackedBuilding> attackedResourceBuildings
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

        public string replayId
        {
            get; set;
        }

        public DateTime time
        {
            get; set;
        }
    }

    public class AttackPlayerFinishedResponse : GameCommandResponse
    {
        public Rewards rewards
        {
            get; set;
        }

        public AttackMessage attackMessage
        {
            get; set;
        }
    }
}
