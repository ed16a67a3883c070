/*
 * Collects from one building named by baseId, id and index, reporting a time, an amount, a storage
 * value and a debugInfo string. The reply adds no fields.
 */
using System;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class CollectResourceRequest : GameCommand<CollectResourceResponse>
    {
        protected override string CommandName
        {
            get { return "base-collect-resource"; }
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

        public int amount
        {
            get; set;
        }

        public int storage
        {
            get; set;
        }

        /// <summary>
        /// A free string next to the numeric fields; it stays null unless set.
        /// </summary>
        public string debugInfo
        {
            get; set;
        }
    }

    public class CollectResourceResponse : GameCommandResponse
    {
    }
}
