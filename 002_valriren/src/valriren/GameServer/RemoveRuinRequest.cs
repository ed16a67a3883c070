/*
 * Removes a ruin named by baseId and id, at position x and y, with a cost list and a diamond
 * amount; the reply adds no fields. Unlike the building commands, it has no index field.
 */
using System.Collections.Generic;
using ZenneRex.GameServerSDK;
using valriren.GameServer.Models;

namespace valriren.GameServer
{
    public class RemoveRuinRequest : GameCommand<RemoveRuinResponse>
    {
        protected override string CommandName
        {
            get { return "base-remove-ruin"; }
        }

        public int baseId
        {
            get; set;
        }

        public int id
        {
            get; set;
        }

        public int x
        {
            get; set;
        }

        public int y
        {
            get; set;
        }

        public List<int> cost
        {
            get; set;
        }

        public int diamond
        {
            get; set;
        }
    }

    public class RemoveRuinResponse : GameCommandResponse
    {
    }
}
