// Stand-in for TNet's TNet.Packet: the packet ids between the client and the in-process server, with the project's SyncCommands and ResponseSyncLogHash.
namespace TNet
{
    public enum Packet : byte
    {
        Empty,
        /// <summary>Server: int playerID, sent when the connection is accepted.</summary>
        ResponseID,
        RequestChannelList,
        /// <summary>Server: int count, then per channel int id, ushort playerCount, ushort playerLimit,
        /// bool hasPassword, bool isPersistent, string level, string data, int hostPlayerId,
        /// string hostPlayerName, ushort syncRate, string additional data.</summary>
        ResponseChannelList,
        /// <summary>Client: int channelID (-1 makes a new one), string password, string level,
        /// bool persistent, ushort playerLimit, ushort syncRate, string additional data.</summary>
        RequestJoinChannel,
        /// <summary>Server: bool success, string message; on success int channelID, int hostID,
        /// int count, then count times int id and string name of the other players.</summary>
        ResponseJoinChannel,
        RequestLeaveChannel,
        ResponseLeaveChannel,
        RequestCloseChannel,
        /// <summary>Server: int id, string name.</summary>
        ResponsePlayerJoined,
        /// <summary>Server: int id.</summary>
        ResponsePlayerLeft,
        /// <summary>Server: int hostID.</summary>
        ResponseSetHost,
        /// <summary>Client: string level, ushort syncRate; the channel loads the level and starts
        /// sending SyncCommands at syncRate per second.</summary>
        RequestLoadLevel,
        /// <summary>Server: string level.</summary>
        ResponseLoadLevel,
        /// <summary>Both ways: uint objectID, string function name, the arguments as an array.</summary>
        ForwardToAllSaved,
        /// <summary>Client: int prefab, Vector3 position, four floats rotation, bool persistent.</summary>
        RequestCreate,
        /// <summary>Server: int prefab, Vector3 position, four floats rotation.</summary>
        ResponseCreate,
        /// <summary>Client: int frame, int count, the commands. Server, once per tick: int count and
        /// the commands that the channel's players sent since the last tick.</summary>
        SyncCommands,
        RequestSyncCommandsStart,
        RequestSyncCommandsStop,
        /// <summary>Server: bool started.</summary>
        ResponseSyncCommandsState,
        /// <summary>Client: string hash, int frame.</summary>
        RequestSyncLogHash,
        /// <summary>Server: bool ok (every player sent the same hash), int frame.</summary>
        ResponseSyncLogHash,
        /// <summary>Client: string log, int frame.</summary>
        RequestSyncLog
    }
}
