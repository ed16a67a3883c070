/*
 * Sends a notice that a building upgrade has finished, with baseId, id, index and time. The shape
 * is the same as the add notice and only the command name differs; the reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class NoticeFinishUpgradeRequest : GameCommand<NoticeFinishUpgradeResponse>
    {
        protected override string CommandName
        {
            get { return "base-notice-finish-upgrade"; }
        }

        public int baseId
        {
            get; set;
        }

        public int id
        {
            get; set;
        }

        public int index
        {
            get; set;
        }

        public DateTime time
        {
            get; set;
        }
    }

    public class NoticeFinishUpgradeResponse : GameCommandResponse
    {
    }
}
