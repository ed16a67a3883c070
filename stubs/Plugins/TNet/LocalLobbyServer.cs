// Stand-in for TNet's lobby server (not rebuilt): the in-tree LobbyServer kept in this process, advertising the in-process game server.
using System.Net;

namespace TNet
{
    /// <summary>
    /// The lobby that <see cref="TNTcpLobbyClient"/> asks for servers. It lists the in-process game
    /// server; <see cref="changes"/> counts the changes to its list.
    /// </summary>
    internal class LocalLobbyServer : LobbyServer
    {
        private static LocalLobbyServer s_Instance;

        private readonly ServerList m_List = new ServerList();
        private int m_Port;
        private bool m_Active;

        public static LocalLobbyServer instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new LocalLobbyServer();
                    IPEndPoint address = GameServer.instance.address;
                    s_Instance.AddServer("In-process server", 0, address, address);
                }
                return s_Instance;
            }
        }

        public ServerList list
        {
            get { return m_List; }
        }

        public int changes { get; private set; }

        public override int port
        {
            get { return m_Port; }
        }

        public override bool isActive
        {
            get { return m_Active; }
        }

        /// <summary>
        /// Nothing listens: the clients in this process reach the lobby directly.
        /// </summary>
        public override bool Start(int listenPort)
        {
            m_Port = listenPort;
            m_Active = true;
            return true;
        }

        public override void Stop()
        {
            m_Active = false;
        }

        public override void AddServer(string name, int playerCount, IPEndPoint internalAddress, IPEndPoint externalAddress)
        {
            m_List.Add(name, playerCount, internalAddress, externalAddress);
            changes++;
        }

        public override void RemoveServer(IPEndPoint internalAddress, IPEndPoint externalAddress)
        {
            if (m_List.Remove(internalAddress, externalAddress) != null)
            {
                changes++;
            }
        }
    }
}
