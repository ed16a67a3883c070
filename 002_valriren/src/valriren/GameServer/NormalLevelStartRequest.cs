/*
 * Starts the normal level given by levelId and receives a DateTime named time in the reply.
 */
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;
using System;

namespace valriren.GameServer
{
    public class NormalLevelStartRequest : GameCommand<NormalLevelStartResponse>
    {
        protected override string CommandName
        {
            get { return "Level.NormalLevelStart"; }
        }

        public int levelId
        {
            get; set;
        }
    }

    public class NormalLevelStartResponse : GameCommandResponse
    {
        /// <summary>
        /// DateTime.MinValue if never assigned.
        /// </summary>
        public DateTime time
        {
            get; set;
        }
    }
}
