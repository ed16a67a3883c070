// Stand-in for TNet's TNet.FileServer: the base class of the in-tree LobbyServer; no caller uses its file members.
namespace TNet
{
    public class FileServer
    {
    }
}
