// Stand-in for TNet's game server (not rebuilt): channels hosted in this process; what a player sends to its channel comes back on the server's next tick.
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// The one in-process game server. Requests are handled on <see cref="Update"/>; a channel whose
    /// level was loaded sends SyncCommands syncRate times a second, each with the commands that its
    /// players sent since the last one.
    /// </summary>
    internal class GameServer
    {
        private class ServerPlayer
        {
            public GameClient client;
            public Player player;
            public Channel channel;
        }

        private class SavedCall
        {
            public uint objectID;
            public string funcName;
            public byte[] packet;
        }

        private class Channel
        {
            public int id;
            public string password;
            public string level;
            public bool persistent;
            public bool closed;
            public ushort playerLimit;
            public ushort syncRate;
            public string additional;
            public ServerPlayer host;
            public readonly System.Collections.Generic.List<ServerPlayer> players = new System.Collections.Generic.List<ServerPlayer>();
            public readonly System.Collections.Generic.List<SavedCall> saved = new System.Collections.Generic.List<SavedCall>();
            public bool syncStarted;
            public float syncTime;
            public int pendingCount;
            public readonly MemoryStream pendingCommands = new MemoryStream();
            public readonly Dictionary<int, Dictionary<ServerPlayer, string>> hashes = new Dictionary<int, Dictionary<ServerPlayer, string>>();
        }

        private static GameServer s_Instance;

        /// <summary>
        /// The address that the in-process lobby advertises for this server; nothing listens on it.
        /// </summary>
        public readonly IPEndPoint address = new IPEndPoint(IPAddress.Loopback, 5127);

        private readonly Dictionary<GameClient, ServerPlayer> m_Players = new Dictionary<GameClient, ServerPlayer>();
        private readonly System.Collections.Generic.List<Channel> m_Channels = new System.Collections.Generic.List<Channel>();
        private readonly Queue<KeyValuePair<GameClient, byte[]>> m_Requests = new Queue<KeyValuePair<GameClient, byte[]>>();
        private int m_NextPlayerID = 1;
        private int m_NextChannelID = 1;

        public static GameServer instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameServer();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Here a client joins by this direct call and gets back only its player id, with no socket
        /// and no protocol version exchange. TNet's GameServer instead accepts clients over TCP and
        /// compares the protocol version each client sends before it answers with an id.
        /// </summary>
        public void Connect(GameClient client, Player player)
        {
            ServerPlayer sp = new ServerPlayer();
            sp.client = client;
            sp.player = player;
            m_Players[client] = sp;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = Begin(stream, Packet.ResponseID);
            writer.Write(m_NextPlayerID++);
            client.Deliver(stream.ToArray());
        }

        public void Receive(GameClient client, byte[] packet)
        {
            m_Requests.Enqueue(new KeyValuePair<GameClient, byte[]>(client, packet));
        }

        /// <summary>
        /// Handles the requests received so far, then runs the channels' sync ticks for deltaTime.
        /// </summary>
        public void Update(float deltaTime)
        {
            // Queued requests are handled only when the owner calls Update, on the caller's
            // thread. TNet's GameServer reads and answers its connections on a thread of its own,
            // with no such call.
            while (m_Requests.Count > 0)
            {
                KeyValuePair<GameClient, byte[]> request = m_Requests.Dequeue();
                ServerPlayer sp;
                if (m_Players.TryGetValue(request.Key, out sp))
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(request.Value)))
                    {
                        Handle(sp, (Packet)reader.ReadByte(), reader, request.Value);
                    }
                }
            }
            for (int i = 0; i < m_Channels.Count; i++)
            {
                Tick(m_Channels[i], deltaTime);
            }
        }

        private void Handle(ServerPlayer sp, Packet request, BinaryReader reader, byte[] packet)
        {
            Channel channel = sp.channel;
            switch (request)
            {
                case Packet.RequestChannelList:
                    SendChannelList(sp);
                    break;
                case Packet.RequestJoinChannel:
                {
                    int channelID = reader.ReadInt32();
                    string password = reader.ReadString();
                    string level = reader.ReadString();
                    bool persistent = reader.ReadBoolean();
                    ushort playerLimit = reader.ReadUInt16();
                    ushort syncRate = reader.ReadUInt16();
                    string additional = reader.ReadString();
                    JoinChannel(sp, channelID, password, level, persistent, playerLimit, syncRate, additional);
                    break;
                }
                case Packet.RequestLeaveChannel:
                    if (channel != null)
                    {
                        LeaveChannel(sp);
                    }
                    break;
                case Packet.RequestCloseChannel:
                    if (channel != null && channel.host == sp)
                    {
                        channel.closed = true;
                    }
                    break;
                case Packet.RequestLoadLevel:
                {
                    string level = reader.ReadString();
                    ushort syncRate = reader.ReadUInt16();
                    if (channel != null && channel.host == sp)
                    {
                        channel.level = level;
                        channel.syncRate = syncRate;
                        MemoryStream stream = new MemoryStream();
                        Begin(stream, Packet.ResponseLoadLevel).Write(level);
                        SendToChannel(channel, stream.ToArray());
                        SetSync(channel, true);
                    }
                    break;
                }
                case Packet.ForwardToAllSaved:
                {
                    if (channel == null)
                    {
                        break;
                    }
                    SavedCall call = new SavedCall();
                    call.objectID = reader.ReadUInt32();
                    call.funcName = reader.ReadString();
                    call.packet = packet;
                    channel.saved.RemoveAll(c => c.objectID == call.objectID && c.funcName == call.funcName);
                    channel.saved.Add(call);
                    SendToChannel(channel, packet);
                    break;
                }
                case Packet.RequestCreate:
                {
                    if (channel == null)
                    {
                        break;
                    }
                    MemoryStream stream = new MemoryStream();
                    BinaryWriter writer = Begin(stream, Packet.ResponseCreate);
                    writer.Write(reader.ReadBytes(4 + 12 + 16));
                    bool persistent = reader.ReadBoolean();
                    byte[] created = stream.ToArray();
                    if (persistent)
                    {
                        SavedCall call = new SavedCall();
                        call.packet = created;
                        channel.saved.Add(call);
                    }
                    SendToChannel(channel, created);
                    break;
                }
                case Packet.SyncCommands:
                {
                    if (channel == null)
                    {
                        break;
                    }
                    reader.ReadInt32();
                    channel.pendingCount += reader.ReadInt32();
                    byte[] commands = reader.ReadBytes(packet.Length - 9);
                    channel.pendingCommands.Write(commands, 0, commands.Length);
                    break;
                }
                case Packet.RequestSyncCommandsStart:
                case Packet.RequestSyncCommandsStop:
                    if (channel != null)
                    {
                        SetSync(channel, request == Packet.RequestSyncCommandsStart);
                    }
                    break;
                case Packet.RequestSyncLogHash:
                {
                    string hash = reader.ReadString();
                    int frame = reader.ReadInt32();
                    if (channel != null)
                    {
                        CheckHash(channel, sp, hash, frame);
                    }
                    break;
                }
                case Packet.RequestSyncLog:
                {
                    string log = reader.ReadString();
                    int frame = reader.ReadInt32();
                    Debug.LogWarning("TNet server: log of player " + sp.player.id + " at frame " + frame + ":\n" + log);
                    break;
                }
                default:
                    Debug.LogWarning("TNet server: unexpected packet " + request);
                    break;
            }
        }

        private void SendChannelList(ServerPlayer sp)
        {
            System.Collections.Generic.List<Channel> open = m_Channels.FindAll(c => !c.closed);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = Begin(stream, Packet.ResponseChannelList);
            writer.Write(open.Count);
            for (int i = 0; i < open.Count; i++)
            {
                Channel channel = open[i];
                writer.Write(channel.id);
                writer.Write((ushort)channel.players.Count);
                writer.Write(channel.playerLimit);
                writer.Write(!string.IsNullOrEmpty(channel.password));
                writer.Write(channel.persistent);
                writer.Write(channel.level);
                writer.Write(string.Empty);
                writer.Write(channel.host.player.id);
                writer.Write(channel.host.player.name);
                writer.Write(channel.syncRate);
                writer.Write(channel.additional);
            }
            sp.client.Deliver(stream.ToArray());
        }

        private void JoinChannel(ServerPlayer sp, int channelID, string password, string level, bool persistent, ushort playerLimit, ushort syncRate, string additional)
        {
            Channel channel = channelID == -1 ? null : m_Channels.Find(c => c.id == channelID);
            string error = null;
            if (channel == null)
            {
                channel = new Channel();
                channel.id = channelID == -1 ? m_NextChannelID++ : channelID;
                channel.password = password;
                channel.level = level;
                channel.persistent = persistent;
                channel.playerLimit = playerLimit;
                channel.syncRate = syncRate;
                channel.additional = additional;
                m_Channels.Add(channel);
            }
            else if (channel.closed)
            {
                error = "The channel is closed";
            }
            else if (channel.players.Count >= channel.playerLimit)
            {
                error = "The channel is full";
            }
            else if (!string.IsNullOrEmpty(channel.password) && channel.password != password)
            {
                error = "Wrong password";
            }

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = Begin(stream, Packet.ResponseJoinChannel);
            if (error != null)
            {
                writer.Write(false);
                writer.Write(error);
                sp.client.Deliver(stream.ToArray());
                return;
            }
            if (sp.channel != null)
            {
                LeaveChannel(sp);
            }

            MemoryStream joined = new MemoryStream();
            BinaryWriter joinedWriter = Begin(joined, Packet.ResponsePlayerJoined);
            joinedWriter.Write(sp.player.id);
            joinedWriter.Write(sp.player.name);
            SendToChannel(channel, joined.ToArray());

            if (channel.host == null)
            {
                channel.host = sp;
            }
            writer.Write(true);
            writer.Write(string.Empty);
            writer.Write(channel.id);
            writer.Write(channel.host.player.id);
            writer.Write(channel.players.Count);
            for (int i = 0; i < channel.players.Count; i++)
            {
                writer.Write(channel.players[i].player.id);
                writer.Write(channel.players[i].player.name);
            }
            channel.players.Add(sp);
            sp.channel = channel;
            sp.client.Deliver(stream.ToArray());

            for (int i = 0; i < channel.saved.Count; i++)
            {
                sp.client.Deliver(channel.saved[i].packet);
            }
            if (!string.IsNullOrEmpty(channel.level))
            {
                MemoryStream load = new MemoryStream();
                Begin(load, Packet.ResponseLoadLevel).Write(channel.level);
                sp.client.Deliver(load.ToArray());
            }
        }

        /// <summary>
        /// The host's place passes to the first player left; an empty channel that is not persistent closes.
        /// </summary>
        private void LeaveChannel(ServerPlayer sp)
        {
            Channel channel = sp.channel;
            channel.players.Remove(sp);
            sp.channel = null;
            MemoryStream stream = new MemoryStream();
            Begin(stream, Packet.ResponseLeaveChannel);
            sp.client.Deliver(stream.ToArray());

            MemoryStream left = new MemoryStream();
            Begin(left, Packet.ResponsePlayerLeft).Write(sp.player.id);
            SendToChannel(channel, left.ToArray());

            if (channel.players.Count == 0)
            {
                channel.host = null;
                if (!channel.persistent)
                {
                    m_Channels.Remove(channel);
                }
            }
            else if (channel.host == sp)
            {
                channel.host = channel.players[0];
                MemoryStream host = new MemoryStream();
                Begin(host, Packet.ResponseSetHost).Write(channel.host.player.id);
                SendToChannel(channel, host.ToArray());
            }
        }

        private void SetSync(Channel channel, bool started)
        {
            channel.syncStarted = started;
            channel.syncTime = 0f;
            MemoryStream stream = new MemoryStream();
            Begin(stream, Packet.ResponseSyncCommandsState).Write(started);
            SendToChannel(channel, stream.ToArray());
        }

        private void Tick(Channel channel, float deltaTime)
        {
            if (!channel.syncStarted || channel.syncRate == 0)
            {
                return;
            }
            float interval = 1f / channel.syncRate;
            channel.syncTime += deltaTime;
            while (channel.syncTime >= interval)
            {
                channel.syncTime -= interval;
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = Begin(stream, Packet.SyncCommands);
                writer.Write(channel.pendingCount);
                writer.Write(channel.pendingCommands.ToArray());
                channel.pendingCount = 0;
                channel.pendingCommands.SetLength(0);
                SendToChannel(channel, stream.ToArray());
            }
        }

        /// <summary>
        /// Answers every player of the channel once all of them sent their hash for frame: ok when
        /// the hashes are the same.
        /// </summary>
        private void CheckHash(Channel channel, ServerPlayer sp, string hash, int frame)
        {
            Dictionary<ServerPlayer, string> hashes;
            if (!channel.hashes.TryGetValue(frame, out hashes))
            {
                hashes = new Dictionary<ServerPlayer, string>();
                channel.hashes.Add(frame, hashes);
            }
            hashes[sp] = hash;
            if (hashes.Count < channel.players.Count)
            {
                return;
            }
            channel.hashes.Remove(frame);
            bool ok = true;
            foreach (string other in hashes.Values)
            {
                ok &= other == hash;
            }
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = Begin(stream, Packet.ResponseSyncLogHash);
            writer.Write(ok);
            writer.Write(frame);
            byte[] response = stream.ToArray();
            foreach (ServerPlayer player in hashes.Keys)
            {
                player.client.Deliver(response);
            }
        }

        private static void SendToChannel(Channel channel, byte[] packet)
        {
            for (int i = 0; i < channel.players.Count; i++)
            {
                channel.players[i].client.Deliver(packet);
            }
        }

        private static BinaryWriter Begin(MemoryStream stream, Packet packet)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)packet);
            return writer;
        }
    }
}
