// Stand-in for TNet's TNet.Target: who receives a remote function call.
namespace TNet
{
    public enum Target
    {
        /// <summary>
        /// Everyone in the channel, the sender too; the server keeps the call for players who join later.
        /// </summary>
        AllSaved
    }
}
