// Stand-in for TNet's TNet.ServerList: the game servers that a lobby advertises.
using System.Net;

namespace TNet
{
    public class ServerList
    {
        public class Entry
        {
            public string name;
            public int playerCount;
            public IPEndPoint internalAddress;
            public IPEndPoint externalAddress;
        }

        public List<Entry> list = new List<Entry>();

        /// <summary>
        /// Adds the server, or updates its name and player count when its addresses are listed already.
        /// </summary>
        public Entry Add(string name, int playerCount, IPEndPoint internalAddress, IPEndPoint externalAddress)
        {
            Entry entry = Find(internalAddress, externalAddress);
            if (entry == null)
            {
                entry = new Entry();
                entry.internalAddress = internalAddress;
                entry.externalAddress = externalAddress;
                list.Add(entry);
            }
            entry.name = name;
            entry.playerCount = playerCount;
            return entry;
        }

        public Entry Remove(IPEndPoint internalAddress, IPEndPoint externalAddress)
        {
            Entry entry = Find(internalAddress, externalAddress);
            if (entry != null)
            {
                list.Remove(entry);
            }
            return entry;
        }

        private Entry Find(IPEndPoint internalAddress, IPEndPoint externalAddress)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Entry entry = list[i];
                if (Equals(entry.internalAddress, internalAddress) && Equals(entry.externalAddress, externalAddress))
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
