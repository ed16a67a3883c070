/*
 * Two event argument types: one carries a disconnect code and reason, the other a server-side
 * event type and its JSON data.
 */
using System;
using ZenneRex.EasyJson;

namespace ZenneRex.GameServerSDK
{
    public class GameServerDisconnectEventArgs : EventArgs
    {
        public int Code { get; internal set; }
        public string Reason { get; internal set; }
    }

    public class GameServerSideEventArgs : EventArgs
    {
        public int Type { get; internal set; }
        public EasyJsonData Data { get; set; }
    }
}
