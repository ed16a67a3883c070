/*
 * Sends a notice that a building add has finished, naming it by baseId, id and index with a time.
 * The reply adds no fields. The fields match NoticeFinishUpgradeRequest; only the command name
 * differs.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class NoticeFinishAddRequest : GameCommand<NoticeFinishAddResponse>
    {
        protected override string CommandName
        {
            get { return "base-notice-finish-add"; }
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

    public class NoticeFinishAddResponse : GameCommandResponse
    {
    }
}
