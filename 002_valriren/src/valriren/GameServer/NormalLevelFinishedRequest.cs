/*
 * Reports a finished normal level with its levelId, star count, the team leaders that fought and
 * the battle duration. The reply gives Rewards and a list of Land objects named newLands.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System.Collections.Generic;

namespace valriren.GameServer
{
    public class NormalLevelFinishedRequest : GameCommand<NormalLevelFinishedResponse>
    {
        protected override string CommandName
        {
            get { return "Level.NormalLevelFinished"; }
        }

        public int levelId
        {
            get; set;
        }

        public int stars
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
    }

    public class NormalLevelFinishedResponse : GameCommandResponse
    {
        public Rewards rewards
        {
            get; set;
        }

        /// <summary>
        /// Null when not filled, and a foreach over null throws.
        /// </summary>
        public List<Land> newLands
		{
			get; set;
		}
    }
}
