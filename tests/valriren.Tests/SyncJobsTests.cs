using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The jobs "sync PvP" (PvpEngine in lock-step over the in-process TNet channel) and the
    /// download part of "resource update" (the update flows against the update server's
    /// stand-in reached as the HTTP proxy). GameMgr runs from the repository's Resources.
    /// </summary>
    [Collection("Engine")]
    public class SyncJobsTests : IDisposable
    {
        /// <summary>
        /// The engine's WWW keeps one HttpClient for the process, whose proxy StartTests sets once:
        /// its static constructor is run first and its proxy port taken.
        /// </summary>
        private static readonly int s_resPort = ResPort();

        private readonly string m_folder = NewFolder("syncjobs");

        public SyncJobsTests()
        {
            CopyResources(m_folder);
            StartEngine(m_folder);
            GameMgr.Init();
        }

        public void Dispose()
        {
            PvpEngine.State = PvpEngine.EngineState.NOSYNC;
            if (TNManager.isInChannel)
            {
                TNManager.LeaveChannel();
                RunFramesUntil(() => !TNManager.isInChannel);
            }
            PvpEngine.Paused = false;
            PvpEngine.ResetPvpEngine();
            PvpEngine.gameRecord = null;
            GameMgr.gameType = GameType.None;
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        private static int ResPort()
        {
            RuntimeHelpers.RunClassConstructor(typeof(StartTests).TypeHandle);
            return ((WebProxy)HttpClient.DefaultProxy).Address.Port;
        }

        /// <summary>
        /// The commands that PvpEngine hands to its record on the logical frame that runs them.
        /// </summary>
        private class Record : IRecord
        {
            public readonly Dictionary<int, PvpCommand[]> Commands = new Dictionary<int, PvpCommand[]>();

            public bool IsRecording()
            {
                return true;
            }

            public void AddCommands(int frame, PvpCommand[] commands)
            {
                Commands.Add(frame, commands);
            }

            public void SetFrameCount(int frameCount)
            {
            }
        }

        /// <summary>
        /// The host's way into a battle (UI_SyncPVPMaster, LoadLevelMgr.LoadSyncPvpBattleLevel): the
        /// lobby's server, a new channel, sync mode, the level loaded through the channel. The
        /// loading screen and the level controller are scene prefabs: the engine is un-paused as the
        /// controller's OnLevelLoaded does.
        /// </summary>
        [Fact]
        public void ACollectedCommandComesBackThroughTheChannelAndRunsOnALaterFrame()
        {
            var record = new Record();
            PvpEngine.gameRecord = record;
            var lobby = GameMgr.Instance.gameObject.AddComponent<TNTcpLobbyClient>();
            lobby.remoteAddress = "lobby.example";
            lobby.remotePort = 80;
            RunFramesUntil(() => TNLobbyClient.knownServers.list.Count > 0);
            TNet.ServerList.Entry server = TNLobbyClient.knownServers.list[0];
            // The client stays connected for the process; Connect also makes TNManager's object,
            // which the engine's reset between tests removed.
            TNManager.Connect(server.externalAddress, server.internalAddress);
            RunFramesUntil(() => TNManager.isConnected);
            PvpEngine.CreateChannel(string.Empty, 2, string.Empty, 0, "{}");
            RunFramesUntil(() => TNManager.isInChannel);

            PvpEngine.State = PvpEngine.EngineState.RUNNING;
            // The game's battle load clears the scene first; it then stops at the loading screen,
            // a prefab that Resources does not hold, so the host's LoadLevel that follows is made
            // here.
            Assert.Throws<NullReferenceException>(() => GameMgr.Instance.GetComponent<LoadLevelMgr>().LoadSyncPvpBattleLevel("PVPDemoBattle"));
            TNManager.LoadLevel("PVPDemoBattle", PvpEngine.LogicalFrameRate);
            RunFramesUntil(() => TNManager.client.IsSyncStarted);
            Assert.True(PvpEngine.Paused);
            PvpEngine.Paused = false;
            var sent = new CommandTeamMerge(7, 2, new[] { 3, 4 }, new Vector3(1, 2, 3));
            PvpEngine.CollectCommand(sent);
            RunFramesUntil(() => record.Commands.Count > 0);

            // Nothing runs before the buffer holds more than CommandBufferLen server frames, and
            // the command goes out on the first logical frame: it comes back on a later one.
            var pair = Assert.Single(record.Commands);
            Assert.True(pair.Key > PvpEngine.CommandBufferLen);
            var merge = Assert.IsType<CommandTeamMerge>(Assert.Single(pair.Value));
            Assert.NotSame(sent, merge);
            Assert.Equal(7, merge.player);
            Assert.Equal(new[] { 3, 4 }, merge.teamFromIDs);
            Assert.Equal(new Vector3(1, 2, 3), merge.targetPosition);
            Assert.False(PvpEngine._commandsIn.ContainsKey(pair.Key));
        }

        /// <summary>
        /// A real-time battle's record as SyncPvpBaseLevelController writes it (the network ids and
        /// battle data in side order), played as a downloaded record is.
        /// </summary>
        [Fact]
        public void ARecordedSyncBattleIsReplayedWithEachSidesData()
        {
            var data = new PlayerBattleData();
            data.SetTeamLeaderData(new List<TeamLeader>());
            string json = ZenneRex.EasyJson.EasyJson.ToJson(data);
            var record = new ReplayManager.GameRecord("SyncPVP", GameMgr.GameVersion, "PVPDemoBattle",
                new[] { "3", "8" }, new[] { json, json });

            ReplayManager.PlayRecord(record);

            var para = Assert.IsType<SyncPvPReplayBattlePara>(GameMgr.CurSysPara);
            Assert.Equal("PVPDemoBattle", para.m_levelName);
            Assert.Same(record, para.gameRecord);
            Assert.Equal(new[] { 3, 8 }, para.playersData.Keys);
        }

        private static string Md5(byte[] bytes)
        {
            return Convert.ToHexStringLower(MD5.HashData(bytes));
        }

        /// <summary>
        /// Runs a flow as FlowMgr does: enter, wait each frame until it is done (WaitFlow is called
        /// no more after it said so), end.
        /// </summary>
        private static void Run(GameFlow flow)
        {
            flow.EnterFlow();
            bool done = false;
            RunFramesUntil(() => done || (done = flow.WaitFlow()));
            flow.EndFlow();
        }

        /// <summary>
        /// The flows from the resource index to the rebuilt local index, as FlowMgr runs them. The
        /// download and uncompress flows report their progress to UI_MainMenu in WaitFlow, a scene
        /// prefab: after their EnterFlow the test waits for the local index that their threads save.
        /// </summary>
        [Fact]
        public void TheUpdateDownloadsAndUncompressesTheListedFilesAndIndexesThem()
        {
            byte[] plain = Encoding.UTF8.GetBytes("plain text");
            byte[] text = Encoding.UTF8.GetBytes("zipped text");
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (Stream entry = archive.CreateEntry("zipped.txt").Open())
                {
                    entry.Write(text, 0, text.Length);
                }
            }
            byte[] zipped = zip.ToArray();
            string served = Path.Combine(m_folder, "served");
            Directory.CreateDirectory(served);
            File.WriteAllBytes(Path.Combine(served, "plain.txt"), plain);
            File.WriteAllBytes(Path.Combine(served, "zipped.txt"), zipped);
            File.WriteAllText(Path.Combine(served, "resindex.zennerex"),
                "plain.txt:" + Md5(plain) + ":" + plain.Length + ":0:1:\n" +
                "zipped.txt:" + Md5(text) + ":" + zipped.Length + ":1:1:" + Md5(zipped) + "\n");

            // VerConfig keeps the index path from its first use in the process.
            string index = VerConfig.LocalResIndex;
            string savedIndex = File.Exists(index) ? File.ReadAllText(index) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(index));
            Directory.CreateDirectory(VerConfig.PersistentDataPath);
            File.WriteAllText(index, string.Empty);
            // The index lists its files in the order of the server's index.
            string plainLine = "plain.txt:" + Md5(plain) + ":0:\n";
            string downloaded = plainLine + "zipped.txt:" + Md5(text) + ":1:" + Md5(zipped) + "\n";
            string uncompressed = plainLine + "zipped.txt:" + Md5(text) + ":0:" + Md5(zipped) + "\n";
            bool updateResource = GlobalData.UpdateResource;
            var resServer = new ResServer(s_resPort, VerConfig.GameVersion, served);
            resServer.Start();
            try
            {
                Run(new CheckFlow());
                Run(new PackageFlow());
                Run(new ResFlow());
                Assert.Equal(2, GameMgr.Assets.GetDownloadList().Count);

                new DownloadFlow().EnterFlow();
                RunFramesUntil(() => File.ReadAllText(index) == downloaded);
                new UncompressFlow().EnterFlow();
                RunFramesUntil(() => File.ReadAllText(index) == uncompressed);
                new CompleteFlow(null).EnterFlow();

                Assert.Equal("plain text", AssetsMgr.Load<AssetText>("plain").text);
                Assert.Equal("zipped text", AssetsMgr.Load<AssetText>("zipped").text);
                Assert.False(GlobalData.UpdateResource);
                // A second start finds the files on disk matching the index: nothing to download.
                Run(new CheckFlow());
                Run(new ResFlow());
                Assert.Empty(GameMgr.Assets.GetDownloadList());
            }
            finally
            {
                resServer.Stop();
                GlobalData.UpdateResource = updateResource;
                if (savedIndex == null)
                {
                    File.Delete(index);
                }
                else
                {
                    File.WriteAllText(index, savedIndex);
                }
            }
        }
    }
}
