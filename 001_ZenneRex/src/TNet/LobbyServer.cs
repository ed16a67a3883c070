namespace TNet
{
	/// <summary>
	/// Base class for Lobby Servers. Encapsulates an existing lobby server.
	/// </summary>

	abstract public class LobbyServer : FileServer
	{
		/// <summary>
		/// Port the lobby uses for everyday communication.
		/// </summary>

		abstract public int port { get; }

		/// <summary>
		/// Whether the server is currently active.
		/// </summary>

		abstract public bool isActive { get; }

		/// <summary>
		/// Start listening for incoming connections on the specified port.
		/// </summary>

		abstract public bool Start (int listenPort);

		/// <summary>
		/// Stop listening to new incoming connections.
		/// </summary>

		abstract public void Stop ();

		/// <summary>
		/// Add a new named server to the list of servers the lobby will advertise.
		/// </summary>

		abstract public void AddServer (string name, int playerCount, System.Net.IPEndPoint internalAddress, System.Net.IPEndPoint externalAddress);

		/// <summary>
		/// Remove the specified server from the list the lobby server is advertising.
		/// </summary>

		abstract public void RemoveServer (System.Net.IPEndPoint internalAddress, System.Net.IPEndPoint externalAddress);
	}
}
