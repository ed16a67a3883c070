/*
 * Drives the synchronous PvP lobby over TNet. A TCP lobby client reports servers, and the first
 * one found is connected to by a coroutine that polls once a second. While the state is CONNECTED,
 * a second coroutine asks for the channel list every three seconds, and the reply, filtered by
 * game version, fills the room list. Creating or joining a room moves the state to PREPARING and
 * shows the in-room panel. Army setups and ready flags are exchanged as saved RFCs and kept per
 * player ID. When both players are ready, the host starts the battle on every client and closes
 * the channel.
 */
using UnityEngine;
using TNet;
using System.Collections.Generic;
using valriren;
using ZenneRex;
using EasyJson = ZenneRex.EasyJson;
using Pathfinding.Serialization.JsonFx;

namespace valriren
{
    public class UI_SyncPVPMaster : GlobalSingleton<UI_SyncPVPMaster>
    {
        /// <summary>
        /// One room entry, filled field by field in the exact order the channel-list packet is
        /// read.
        /// </summary>
        public class ChannelInfo
        {
            public int id;
            public ushort playerCount;
            public ushort playerLimit;
            public bool hasPassword;
            public bool isPersistent;
            public string level;
            public string data;
            public int host_playerid;
            public string host_playername;
            public ushort syncRate;
            public ChannelAddional addional;
        }

        /// <summary>
        /// JSON carried in the channel's extra data: the battle level to load and the game version
        /// of the host.
        /// </summary>
        public class ChannelAddional
        {
            public string battleLevel;
            public string version;
        }
        private const int SERVER_TCP_PORT = 443;
        private const int SERVER_UDP_PORT = 5128;
        private const int LOBBY_PORT = 80;
        private const string REMOTE_LOBBY_SERVER_ADDR = "lobby.example";
        public UI_SyncPVPRooms m_UI_SyncPVPRooms;
        public UI_SyncPVPInRoom m_UI_SyncPVPInRoom;
        public UI_PvpPrepare m_UI_SyncPVPPrepare;
        /// <summary>
        /// Rooms as last received. The index of a room item in the list equals its position here.
        /// </summary>
        private System.Collections.Generic.List<ChannelInfo> _channels = new System.Collections.Generic.List<ChannelInfo>();
        /// <summary>
        /// Set when creating or joining a room, and passed to the battle when it starts.
        /// </summary>
        private string _chose_battle_level;
        private State _state;
        private TNet.ServerList.Entry server;
        private TNObject tno;


        /// <summary>
        /// Mirror of room state, read by the in-room panel when it is enabled.
        /// </summary>
        public bool m_IsArmyConfigured;
        public bool m_masterReady;
        public bool m_slaveReady;
        public string m_masterName;
        public string m_slaveName;

        /// <summary>
        /// Keyed by TNet player ID; both maps are emptied on leaving a channel.
        /// </summary>
        private Dictionary<int, PlayerBattleData> playersData = new Dictionary<int, PlayerBattleData>();
        private Dictionary<int, bool> playersReady = new Dictionary<int, bool>();

        public enum State
        {
            NONE,
            CONNECTING,
            CONNECTED,
            CREATING,
            JOINING,
            PREPARING,
            FAIGHTING,
        }

        private UI_SyncPVPMaster()
        {
            NeedSync = false;
        }
        public State PVPUIState
        {
            get { return _state; }
            set { _state = value; }
        }
        protected override void Initialize()
        {
            base.Initialize();

            // Add a TNObject responsible for sending typed packets, such as RFCs.
            tno = gameObject.AddComponent<TNObject>();
            // A fixed uid, so the RFCs sent through tno reach the same networked object on every
            // client.
            tno.uid = 888;

            // Registered before the coroutines below can send a channel-list request.
            TNManager.SetPacketHandler(Packet.ResponseChannelList, OnResponseChannelList);

            if (GlobalManager.Instance.UserIdentity.DisplayName != null)
            {
                TNManager.playerName = GlobalManager.Instance.UserIdentity.DisplayName;
            }

            InitLobbyClient();

            StartCoroutine(Connect2Server());

            StartCoroutine(RequestChannelList());

        }
        void InitLobbyClient()
        {
            StartTCPLobbyClient();

            TNLobbyClient.onChange = OnServerListChanged;
        }
        void StartTCPLobbyClient()
        {
            var client = gameObject.GetComponent<TNLobbyClient>();
            // Removes any existing lobby client so that only the TCP one queries the lobby.
            if (client != null) Destroy(client);
            client = gameObject.AddComponent<TNTcpLobbyClient>();
            client.remotePort = LOBBY_PORT;
            client.remoteAddress = REMOTE_LOBBY_SERVER_ADDR;
        }


        public void SwitchUI(MonoBehaviour mono)
        {
            // Activates only the panel that matches mono. Passing anything else hides all three
            // panels.
            m_UI_SyncPVPRooms.gameObject.SetActive(m_UI_SyncPVPRooms == mono);
            m_UI_SyncPVPInRoom.gameObject.SetActive(m_UI_SyncPVPInRoom == mono);
            m_UI_SyncPVPPrepare.gameObject.SetActive(m_UI_SyncPVPPrepare == mono);
        }
        /// <summary>
        /// 玩家准备
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="ready"></param>
        [RFC(1)]
        void OnReady(int playerId, bool ready)
        {
            if (playersReady.ContainsKey(playerId))
            {
                playersReady[playerId] = ready;
            }
            else
            {
                playersReady.Add(playerId, ready);
            }

            // The host's ID marks the master; any other player is treated as the slave.
            if (playerId == TNManager.hostID)
            {
                m_masterReady = ready;
            }
            else
            {
                m_slaveReady = ready;
            }
            UpdatePlayers();

            // Only the host acts, so the start is broadcast once. It is saved on the server, and
            // the channel is closed so that no one else joins.
            if (m_masterReady && m_slaveReady && TNManager.isHosting)
            {
                tno.Send("OnSyncMode", Target.AllSaved);
                TNManager.CloseChannel();
            }
        }
        /// <summary>
        /// 开始战斗
        /// </summary>
        [RFC(2)]
        void OnSyncMode()
        {
            
            PvpEngine.State = PvpEngine.EngineState.RUNNING;
            PVPUIState = State.FAIGHTING;
            // Starts the battle with the level chosen for this room and every player's received
            // army data.
            GameMgr.SwitchSys(new SyncPvPBattlePara(_chose_battle_level, playersData));
        }
        /// <summary>
        /// 玩家布阵信息
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="configJson"></param>
        [RFC(3)]
        void OnConfigured(int playerId, string configJson)
        {
            try
            {
                UniLog.Log(string.Format("Sync Player[{0}] , Json = {1}", playerId, configJson));
                // A parse failure is caught below and logged, leaving that player's previous data
                // in place.
                var battleData = EasyJson.EasyJson.ToObject<PlayerBattleData>(configJson);
                var logMessage = "Receive Player[" + playerId + "] Config," + battleData.ToString();
                UniLog.Log(logMessage);
                if (playersData.ContainsKey(playerId))
                {
                    playersData[playerId] = battleData;
                }
                else
                {
                    playersData.Add(playerId, battleData);
                }
                UpdatePlayers();
            }
            catch (System.Exception ex)
            {
                UniLog.LogException(ex);
            }

        }
        void OnServerListChanged()
        {
            // Start actively looking for servers on the LAN when the server list gets a single change
            if (!TNManager.isConnected && !TNManager.isTryingToConnect)
            {
                TNet.List<TNet.ServerList.Entry> list = TNLobbyClient.knownServers.list;
                if (list.Count > 0)
                {
                    UniLog.LogWarning("Get tnet server:" + list[0].externalAddress.ToString());
                    server = list[0];
                }
            }
        }
        /// <summary>
        /// 刷新房间列表
        /// </summary>
        /// <param name="response"></param>
        /// <param name="reader"></param>
        /// <param name="source"></param>
        void OnResponseChannelList(Packet response, System.IO.BinaryReader reader, System.Net.IPEndPoint source)
        {
            // Clear the channel list
            _channels.Clear();

            // Read the number of channels
            int count = reader.ReadInt32();

            // Read each channel's information
            for (int i = 0; i < count; ++i)
            {
                ChannelInfo ch = new ChannelInfo();
                ch.id = reader.ReadInt32();
                ch.playerCount = reader.ReadUInt16();
                ch.playerLimit = reader.ReadUInt16();
                ch.hasPassword = reader.ReadBoolean();
                ch.isPersistent = reader.ReadBoolean();
                ch.level = reader.ReadString();
                ch.data = reader.ReadString();

                ch.host_playerid = reader.ReadInt32();
                ch.host_playername = reader.ReadString();
                ch.syncRate = reader.ReadUInt16();
                var additionalTxt = reader.ReadString();
                // A room whose extra JSON fails to parse is logged and left out. The loop goes on,
                // since that room's fields have already been read.
                try
                {
                    ch.addional = EasyJson.EasyJson.ToObject<ChannelAddional>(additionalTxt);
                    // When version checking is on, only rooms created by the same game version are
                    // listed.
                    if (!PvpEngine.versionCheck || ch.addional.version == GameMgr.GameVersion)
                    {
                        _channels.Add(ch);
                    }
                }
                catch (EasyJson.EasyJsonException ex)
                {
                    UniLog.LogError(ex);
                }
            }

            // The room list on screen is updated only while sitting in the lobby, not while
            // creating, joining or in a room.
            if (PVPUIState == State.CONNECTED && m_UI_SyncPVPRooms != null)
            {
                m_UI_SyncPVPRooms.OnRoomListChange(_channels.ToArray());
            }
        }
        System.Collections.IEnumerator Connect2Server()
        {
            while (true)
            {
                // Acts only in NONE. It takes on a connection that already exists or is in
                // progress, or starts one to the known server.
                if (PVPUIState == State.NONE)
                {
                    if (TNManager.isConnected)
                    {
                        PVPUIState = State.CONNECTED;
                    }
                    else if (TNManager.isTryingToConnect)
                    {
                        PVPUIState = State.CONNECTING;
                    }
                    else if (server != null)
                    {
                        TNManager.Connect(server.externalAddress, server.internalAddress);
                        PVPUIState = State.CONNECTING;
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }
        System.Collections.IEnumerator RequestChannelList()
        {
            while (true)
            {
                if (PVPUIState == State.CONNECTED)
                {
                    // Request an updated channel list
                    TNManager.BeginSend(Packet.RequestChannelList);
                    TNManager.EndSend();
                }
                yield return new WaitForSeconds(3f);
            }
        }
        /// <summary>
        /// 网络连接成功与否
        /// </summary>
        /// <param name="success"></param>
        /// <param name="message"></param>
        void OnNetworkConnect(bool success, string message)
        {
            if (success)
            {
                // A successful connect is accepted only after this client asked for one; otherwise
                // the state is reset to NONE.
                if (PVPUIState == State.CONNECTING)
                {
                    PVPUIState = State.CONNECTED;
                }
                else
                {
                    PVPUIState = State.NONE;
                    UniLog.LogError("PVPUIState is at wrong state:" + PVPUIState.ToString());
                }
            }
            else
            {
                PVPUIState = State.NONE;
                UniLog.LogError("Connection failed:" + message);
            }
        }
        void OnNetworkDisconnect()
        {
            // A disconnect always returns to NONE, and leaves a running battle for the prepare
            // screen.
            bool wasFighting = PVPUIState == State.FAIGHTING;
            PVPUIState = State.NONE;
            if (wasFighting)
            {
                GameMgr.SwitchSys(new PrepareSysPara());
            }
        }



        void UpdatePlayers()
        {
            if (m_UI_SyncPVPInRoom == null)
            {
                return;
            }

            // Rebuilt from scratch each time. Names reset to "Not In" and both commander grids are
            // cleared, so a player who has left disappears.
            m_slaveName = "Not In";
            m_masterName = "Not In";
            m_UI_SyncPVPInRoom.OnClearCommander(true);
            m_UI_SyncPVPInRoom.OnClearCommander(false);
            // When hosting, this player is the master and the first other player is the slave;
            // when joined, the roles are reversed. Rooms are created with a limit of two players.
            if (TNManager.isHosting)
            {
                m_masterName = TNManager.playerName;
                m_masterReady = playersReady.ContainsKey(TNManager.playerID) ? playersReady[TNManager.playerID] : false;
                UpdateCommander(TNManager.playerID, true);
                if (TNManager.players.Count > 0)
                {
                    m_slaveName = TNManager.players[0].name;
                    m_slaveReady = playersReady.ContainsKey(TNManager.players[0].id) ? playersReady[TNManager.players[0].id] : false;
                    UpdateCommander(TNManager.players[0].id, false );
                }
            }
            else
            {
                m_slaveName = TNManager.playerName;
                m_slaveReady = playersReady.ContainsKey(TNManager.playerID) ? playersReady[TNManager.playerID] : false;
                UpdateCommander(TNManager.playerID, false);
                if (TNManager.players.Count > 0)
                {
                    m_masterName = TNManager.players[0].name;
                    m_masterReady = playersReady.ContainsKey(TNManager.players[0].id) ? playersReady[TNManager.players[0].id] : false;
                    UpdateCommander(TNManager.players[0].id, true);
                }
            }

            m_UI_SyncPVPInRoom.OnUpdatePlayerStatus(m_masterReady, m_slaveReady, m_masterName, m_slaveName);
        }
        void UpdateCommander(int playerId, bool isMaster)
        {
            PlayerBattleData battleData;
            // Players who have not sent an army configuration yet keep an empty grid.
            if (playersData.TryGetValue(playerId, out battleData))
            {
                m_UI_SyncPVPInRoom.OnUpdateCommander(battleData, isMaster);
            }
        }
        void OnNetworkJoinChannel(bool success, string message)
        {
            if (success)
            {
                // Only a join that this client asked for leads to the in-room panel.
                if (PVPUIState == State.CREATING || PVPUIState == State.JOINING)
                {
                    PVPUIState = State.PREPARING;
                    // We joined the channel
                    SwitchUI(m_UI_SyncPVPInRoom);
                    UpdatePlayers();
                }
                else
                {
                    PVPUIState = State.NONE;
                    UniLog.LogError("PVPUIState is at wrong state:" + PVPUIState.ToString());
                }

            }
            else
            {
                PVPUIState = State.NONE;
                UniLog.LogError("Joining channel failed:" + message);
            }
        }
        void OnNetworkLeaveChannel()
        {
            // Clears everything learned about the room, so rejoining starts unready and
            // unconfigured.
            m_IsArmyConfigured = false;
            m_masterReady = false;
            m_slaveReady = false;
            
            playersReady.Clear();
            playersData.Clear();

        }
        // This function is automatically called when any player joins
        void OnNetworkPlayerJoin(TNet.Player p)
        {
            UpdatePlayers();
        }
        // This function is automatically called when any player leaves
        void OnNetworkPlayerLeave(TNet.Player p)
        {
            // Clears the ready flag of the role that left, and drops that player's stored state
            // before redrawing.
            if (p.id == TNManager.hostID)
            {
                m_masterReady = false;
            }
            else
            {
                m_slaveReady = false;
            }

            if (playersReady.ContainsKey(p.id))
            {
                playersReady.Remove(p.id);
            }

            if (playersData.ContainsKey(p.id))
            {
                playersData.Remove(p.id);
            }

            UpdatePlayers();
        }


        /// <summary>
        /// join channel
        /// </summary>
        /// <param name="index">房间号</param>
        public void OnJoinChannel(int index)
        {
            // index is the position in the latest room list, the same value the room item was
            // given.
            ChannelInfo chInfo = _channels[index];
            TNManager.JoinChannel(chInfo.id, string.Empty, 0, null);
            _chose_battle_level = chInfo.addional.battleLevel;
            PVPUIState = State.JOINING;
        }
        /// <summary>
        /// create channel
        /// </summary>
        public void OnHostCreateGame()
        {
            if (PVPUIState == State.CONNECTED)
            {
                _chose_battle_level = "PVPDemoBattle";

                var additionalData = new ChannelAddional();
                additionalData.battleLevel = _chose_battle_level;
                additionalData.version = GameMgr.GameVersion;
                var str = EasyJson.EasyJson.ToJson(additionalData);
                // Creates a two-player room whose extra data holds the battle level and game
                // version that other clients filter on.
                PvpEngine.CreateChannel(string.Empty, 2, string.Empty, 0, str);
                PVPUIState = State.CREATING;
            }
        }
        /// <summary>
        /// exit game
        /// </summary>
        public void OnExitPvpMenu()
        {
            if (TNManager.isInChannel)
            {
                TNManager.LeaveChannel();
            }
            PVPUIState = State.NONE;
        }

        public void OnArmyConfig()
        {
            SwitchUI(m_UI_SyncPVPPrepare);
        }

        public void OnPrepareReady(bool ready)
        {
            // Sent to all and saved, so a player who joins later still learns this player's ready
            // state.
            tno.Send("OnReady", Target.AllSaved, TNManager.playerID, ready);
        }

        public void OnExitPrepare()
        {
            if (TNManager.isInChannel)
            {
                TNManager.LeaveChannel();
            }
            PVPUIState = State.NONE;
            SwitchUI(m_UI_SyncPVPRooms);
        }

        public void OnArmyConfigExit()
        {
            SwitchUI(m_UI_SyncPVPInRoom);
        }

        public void OnArmyConfiged(string str)
        {
            m_IsArmyConfigured = true;
            // Marks this client as configured, which unlocks the ready button. The setup is
            // broadcast as a saved RFC.
            tno.Send("OnConfigured", Target.AllSaved, TNManager.playerID, str);
            SwitchUI(m_UI_SyncPVPInRoom);
        }

    }
}
