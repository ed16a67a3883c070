// Stand-in for TNet's TNet.GameClient: the client side of the connection, talking to the in-process game server that stands for TNet's server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// Packets sent with BeginSend/EndSend go to the in-process <see cref="GameServer"/>; what the
    /// server sends back waits in the inbox until <see cref="ProcessPacket"/> takes it. A handler set
    /// with SetPacketHandler takes its packet instead of the client's own handling.
    /// </summary>
    public class GameClient
    {
        public delegate void OnPacket(Packet response, BinaryReader reader, IPEndPoint source);
        public delegate void OnLoadLevel(string levelName);
        public delegate void OnResult(bool success, string message);
        public delegate void OnPlayer(Player player);
        public delegate void OnForwardedCall(uint objectID, string funcName, object[] args);
        public delegate void OnCreate(int prefab, Vector3 position, Quaternion rotation);

        /// <summary>
        /// Called first when the channel loads a level (before onLoadLevel).
        /// </summary>
        public OnLoadLevel onPreLoadLevel;
        /// <summary>
        /// Loads the level that the channel loads; when unset the level is loaded with Application.LoadLevel.
        /// </summary>
        public OnLoadLevel onLoadLevel;
        public OnResult onConnect;
        public OnResult onJoinChannel;
        public Action onLeftChannel;
        public OnPlayer onPlayerJoined;
        public OnPlayer onPlayerLeft;
        public OnForwardedCall onForwardedCall;
        public OnCreate onCreate;

        public List<Player> players = new List<Player>();

        private readonly Dictionary<byte, OnPacket> m_Handlers = new Dictionary<byte, OnPacket>();
        private readonly Queue<byte[]> m_Inbox = new Queue<byte[]>();
        private readonly MemoryStream m_SendStream = new MemoryStream();
        private readonly BinaryWriter m_Writer;
        private readonly Player m_Player = new Player(0, "Guest");
        private GameServer m_Server;
        private string m_ConnectError;

        public GameClient()
        {
            m_Writer = new BinaryWriter(m_SendStream);
        }

        public int playerID
        {
            get { return m_Player.id; }
        }

        public string playerName
        {
            get { return m_Player.name; }
            set { m_Player.name = value; }
        }

        public bool isConnected { get; private set; }
        public bool isTryingToConnect { get; private set; }
        public bool isJoiningChannel { get; private set; }
        public bool isInChannel { get; private set; }
        public int channelID { get; private set; }
        public int hostID { get; private set; }

        /// <summary>
        /// Whether the channel sends SyncCommands every tick.
        /// </summary>
        public bool IsSyncStarted { get; private set; }

        public void SetPacketHandler(Packet packet, OnPacket callback)
        {
            m_Handlers[(byte)packet] = callback;
        }

        /// <summary>
        /// Connects to the in-process game server when one of the addresses is the one that it is
        /// advertised at; otherwise the connection fails. Either way the result comes with the next packets.
        /// </summary>
        public void Connect(IPEndPoint externalAddress, IPEndPoint internalAddress)
        {
            if (isConnected || isTryingToConnect)
            {
                return;
            }
            isTryingToConnect = true;
            GameServer server = GameServer.instance;
            if (server.address.Equals(externalAddress) || server.address.Equals(internalAddress))
            {
                m_Server = server;
                m_Server.Connect(this, m_Player);
            }
            else
            {
                m_ConnectError = "Unable to connect to " + externalAddress;
            }
        }

        public BinaryWriter BeginSend(Packet type)
        {
            m_SendStream.SetLength(0);
            m_Writer.Write((byte)type);
            return m_Writer;
        }

        /// <summary>
        /// Hands the packet begun with BeginSend to the server; it is dropped when not connected.
        /// </summary>
        public void EndSend()
        {
            m_Writer.Flush();
            if (isConnected)
            {
                m_Server.Receive(this, m_SendStream.ToArray());
            }
        }

        public void SyncCommandsStart()
        {
            BeginSend(Packet.RequestSyncCommandsStart);
            EndSend();
        }

        public void SyncCommandsStop()
        {
            BeginSend(Packet.RequestSyncCommandsStop);
            EndSend();
        }

        /// <summary>
        /// Sends the hash of this player's log at frame; the server answers ResponseSyncLogHash once
        /// every player in the channel has sent one.
        /// </summary>
        public void SyncLogHash(string hash, int frame)
        {
            BinaryWriter writer = BeginSend(Packet.RequestSyncLogHash);
            writer.Write(hash);
            writer.Write(frame);
            EndSend();
        }

        public void SyncLog(string log, int frame)
        {
            BinaryWriter writer = BeginSend(Packet.RequestSyncLog);
            writer.Write(log);
            writer.Write(frame);
            EndSend();
        }

        internal void Deliver(byte[] packet)
        {
            m_Inbox.Enqueue(packet);
        }

        /// <summary>
        /// Handles one waiting packet; false when none waits.
        /// </summary>
        public bool ProcessPacket()
        {
            if (m_ConnectError != null)
            {
                string error = m_ConnectError;
                m_ConnectError = null;
                isTryingToConnect = false;
                if (onConnect != null)
                {
                    onConnect(false, error);
                }
                return true;
            }
            if (m_Inbox.Count == 0)
            {
                return false;
            }
            byte[] data = m_Inbox.Dequeue();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                Packet response = (Packet)reader.ReadByte();
                OnPacket handler;
                if (m_Handlers.TryGetValue((byte)response, out handler) && handler != null)
                {
                    handler(response, reader, m_Server.address);
                }
                else
                {
                    Handle(response, reader);
                }
            }
            return true;
        }

        private void Handle(Packet response, BinaryReader reader)
        {
            switch (response)
            {
                case Packet.ResponseID:
                {
                    m_Player.id = reader.ReadInt32();
                    isTryingToConnect = false;
                    isConnected = true;
                    if (onConnect != null)
                    {
                        onConnect(true, null);
                    }
                    break;
                }
                case Packet.ResponseJoinChannel:
                {
                    isJoiningChannel = false;
                    bool success = reader.ReadBoolean();
                    string message = reader.ReadString();
                    if (success)
                    {
                        isInChannel = true;
                        channelID = reader.ReadInt32();
                        hostID = reader.ReadInt32();
                        players.Clear();
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            int id = reader.ReadInt32();
                            players.Add(new Player(id, reader.ReadString()));
                        }
                    }
                    if (onJoinChannel != null)
                    {
                        onJoinChannel(success, success ? null : message);
                    }
                    break;
                }
                case Packet.ResponseLeaveChannel:
                {
                    isInChannel = false;
                    IsSyncStarted = false;
                    players.Clear();
                    if (onLeftChannel != null)
                    {
                        onLeftChannel();
                    }
                    break;
                }
                case Packet.ResponsePlayerJoined:
                {
                    int id = reader.ReadInt32();
                    Player player = new Player(id, reader.ReadString());
                    players.Add(player);
                    if (onPlayerJoined != null)
                    {
                        onPlayerJoined(player);
                    }
                    break;
                }
                case Packet.ResponsePlayerLeft:
                {
                    Player player = FindPlayer(reader.ReadInt32());
                    if (player != null)
                    {
                        players.Remove(player);
                        if (onPlayerLeft != null)
                        {
                            onPlayerLeft(player);
                        }
                    }
                    break;
                }
                case Packet.ResponseSetHost:
                {
                    hostID = reader.ReadInt32();
                    break;
                }
                case Packet.ResponseLoadLevel:
                {
                    string levelName = reader.ReadString();
                    if (onPreLoadLevel != null)
                    {
                        onPreLoadLevel(levelName);
                    }
                    if (onLoadLevel != null)
                    {
                        onLoadLevel(levelName);
                    }
                    else
                    {
                        Application.LoadLevel(levelName);
                    }
                    break;
                }
                case Packet.ForwardToAllSaved:
                {
                    uint objectID = reader.ReadUInt32();
                    string funcName = reader.ReadString();
                    object[] args = reader.ReadArray();
                    args = args == null ? new object[0] : (object[])args.Clone();
                    if (onForwardedCall != null)
                    {
                        onForwardedCall(objectID, funcName, args);
                    }
                    break;
                }
                case Packet.ResponseCreate:
                {
                    int prefab = reader.ReadInt32();
                    Vector3 position = Serialization.ReadVector3(reader);
                    Quaternion rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    if (onCreate != null)
                    {
                        onCreate(prefab, position, rotation);
                    }
                    break;
                }
                case Packet.ResponseSyncCommandsState:
                {
                    IsSyncStarted = reader.ReadBoolean();
                    break;
                }
                default:
                    Debug.LogWarning("TNet: no handler for packet " + response);
                    break;
            }
        }

        /// <summary>
        /// Asks to join channelID (-1 for a new channel; a channel that does not exist is made).
        /// </summary>
        internal void JoinChannel(int channelID, string password, string levelName, bool persistent, ushort playerLimit, ushort syncRate, string channelInfo)
        {
            if (!isConnected)
            {
                return;
            }
            isJoiningChannel = true;
            BinaryWriter writer = BeginSend(Packet.RequestJoinChannel);
            writer.Write(channelID);
            writer.Write(password ?? string.Empty);
            writer.Write(levelName ?? string.Empty);
            writer.Write(persistent);
            writer.Write(playerLimit);
            writer.Write(syncRate);
            writer.Write(channelInfo ?? string.Empty);
            EndSend();
        }

        private Player FindPlayer(int id)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].id == id)
                {
                    return players[i];
                }
            }
            return null;
        }
    }
}
