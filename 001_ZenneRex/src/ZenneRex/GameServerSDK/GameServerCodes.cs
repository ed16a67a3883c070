namespace ZenneRex.GameServerSDK
{
    /// <summary>
    /// GameServerError.type holds one of these names; any other reads as Unkown.
    /// </summary>
    public enum GameServerErrorCode
    {
        Unkown,
        /// <summary>
        /// The request did not reach the server or its reply did not come back.
        /// </summary>
        NetworkError,
        /// <summary>
        /// The server answered with a ret other than 0.
        /// </summary>
        InternalError,
        /// <summary>
        /// The server does not know the command or cannot read it.
        /// </summary>
        BadRequest,
    }

    /// <summary>
    /// The WebSocket close code of a disconnect, in the 4000-4999 range left to applications; the
    /// close reason is the member's name.
    /// </summary>
    public enum GameServerDisconnectCode
    {
        ClosedByGameClient = 4004,
    }

    /// <summary>
    /// The "type" of a server frame {"type": ..., "data": {...}}; the server uses the same numbers.
    /// </summary>
    public enum ServerMessageTypes
    {
        Login = 0,
        Response = 1,
        ServerSideEvent = 2,
    }
}
