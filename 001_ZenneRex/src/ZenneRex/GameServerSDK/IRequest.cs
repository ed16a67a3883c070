namespace ZenneRex.GameServerSDK
{
    /// <summary>
    /// A request whose reply is a TResponse. RelativeURL is its path under the server's /api
    /// endpoint (HTTP mode); it is not serialized.
    /// </summary>
    public interface IRequest<TResponse>
    {
        string RelativeURL { get; }
    }
}
