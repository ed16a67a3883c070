/*
 * Game command requests get their address from each subclass's command name, and their responses
 * all carry an integer ret.
 */
using ZenneRex.EasyJson;

namespace ZenneRex.GameServerSDK
{
    public abstract class GameCommand<TResponse> : IRequest<TResponse>
        where TResponse : GameCommandResponse
    {
        [EasyJsonExclude]
        public string RelativeURL => string.Format("/game/{0}", CommandName);

        protected abstract string CommandName { get; }

        internal string GetCommandName() => CommandName;
    }

    public abstract class GameCommandResponse
    {
        public int ret { get; set; }
    }
}
