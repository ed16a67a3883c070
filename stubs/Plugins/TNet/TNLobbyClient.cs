// Stand-in for TNet's TNLobbyClient and TNTcpLobbyClient: get the server list from the in-process lobby instead of a remote one.
using TNet;
using UnityEngine;

/// <summary>
/// The servers that the lobby advertises, shared by all lobby clients; onChange is called when the
/// list changes.
/// </summary>
public abstract class TNLobbyClient : MonoBehaviour
{
    public delegate void OnListChange();

    public string remoteAddress;
    public int remotePort = 5129;

    public static ServerList knownServers = new ServerList();
    public static OnListChange onChange;
}

/// <summary>
/// Asks the lobby at remoteAddress:remotePort for its list on each Update and copies it into
/// knownServers when it changed. The lobby is the in-process one, started on remotePort.
/// </summary>
public class TNTcpLobbyClient : TNLobbyClient
{
    private int m_Changes = -1;

    private void Update()
    {
        LocalLobbyServer lobby = LocalLobbyServer.instance;
        if (!lobby.isActive)
        {
            lobby.Start(remotePort);
        }
        if (lobby.changes == m_Changes)
        {
            return;
        }
        m_Changes = lobby.changes;
        knownServers.list.Clear();
        TNet.List<ServerList.Entry> list = lobby.list.list;
        for (int i = 0; i < list.Count; i++)
        {
            knownServers.Add(list[i].name, list[i].playerCount, list[i].internalAddress, list[i].externalAddress);
        }
        if (onChange != null)
        {
            onChange();
        }
    }
}
