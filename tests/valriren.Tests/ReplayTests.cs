using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ZenneRex.EasyJson;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The job "replays": a game recorded through PvpEngine's IRecord hooks, saved, LZMA-compressed
    /// and uploaded by ReplayManager, then downloaded and parsed back and played. The replay server
    /// is the game-server stand-in on a free 127.0.0.1 port; GameMgr runs from the repository's
    /// Resources, with Config/ReplayConfig (and its credentials) pointing at the stand-in.
    /// </summary>
    [Collection("Engine")]
    public class ReplayTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, which Dispose deletes last.
        /// </summary>
        private readonly string m_folder = NewFolder("replay");
        private readonly StandInServer m_server;

        public ReplayTests()
        {
            m_server = StartServer(CopyResources(m_folder));
            StartEngine(m_folder);
        }

        public void Dispose()
        {
            // PvpEngine, ReplayManager and GameMgr keep this state in statics that outlive the
            // test instance. Each value a test sets is put back here before the engine and host
            // are reset.
            ReplayManager.IsRecording = false;
            PvpEngine.State = PvpEngine.EngineState.NOSYNC;
            PvpEngine.Paused = false;
            GameMgr.gameType = GameType.None;
            PvpEngine.ResetPvpEngine();
            // These tests never log in, so false is passed here. StartTests passes whether its
            // test did.
            StopServer(m_server, false);
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void ARecordedGameComesBackFromTheServerAndIsPlayed()
        {
            GameMgr.Init();
            var playerData = new PlayerBattleData();
            playerData.SetTeamLeaderData(new List<TeamLeader>());
            string[] playerIds = { "7", "PlayerAI" };
            string[] playerDatas = { EasyJson.ToJson(playerData), "{\"Lv\":3,\"MapID\":\"m1\",\"Seed\":42}" };
            // Recording is on and the record initialised before the engine reset, so the frames
            // run after it are captured.
            ReplayManager.IsRecording = true;
            ReplayManager.InitMiniPveRecord("MiniLevel", GameMgr.GameVersion, playerIds, playerDatas);
            PvpEngine.ResetPvpEngine();
            PvpEngine.Paused = false;
            PvpEngine.CollectCommand(new CommandTeamMerge(99, 2, new[] { 3, 4 }, new Vector3(1, 2, 3)));
            // Four frames give the record's frameCount of 4. The command collected just before
            // them is stored under frame 1 only.
            EngineHost.RunFrames(4);

            BestHTTP.HTTPResponse uploaded = null;
            ReplayManager.SaveAndUploadGameRecord("r1", GameMgr.GameVersion, (req, resp) => uploaded = resp);
            RunFramesUntil(() => uploaded != null);
            Assert.True(uploaded.IsSuccess);
            Dictionary<string, bool> versions = null;
            // Record r2 was never uploaded, so the result holds a single entry: r1 with true.
            ReplayManager.CheckGameRecordVersion(new[] { "r1", "r2" }, result => versions = result);
            RunFramesUntil(() => versions != null);
            Assert.True(Assert.Single(versions).Value && versions.ContainsKey("r1"));

            bool failed = false;
            // Both the not-matched and the fail callbacks count as failure. Success shows only as
            // CurSysPara becoming a MiniPveReplayBattlePara.
            ReplayManager.DownloadAndPlayGameRecord("r1", () => failed = true, () => failed = true);
            RunFramesUntil(() => failed || GameMgr.CurSysPara is MiniPveReplayBattlePara);

            Assert.False(failed);
            var para = (MiniPveReplayBattlePara)GameMgr.CurSysPara;
            Assert.True(PvpEngine.IsReplayMode);
            Assert.Equal("MiniLevel", para.m_levelName);
            // MapID and Seed come from the AI's JSON player data given at recording.
            Assert.Equal("m1", para.miniLvRslCfg.MapID);
            Assert.Equal(42, para.miniLvRslCfg.Seed);
            ReplayManager.GameRecord record = para.gameRecord;
            Assert.Equal("MiniPVE", record.gameType);
            Assert.Equal(GameMgr.GameVersion, record.gameVersion);
            Assert.Equal(4, record.frameCount);
            Assert.Equal(playerIds, record.PlayerIds);
            Assert.Equal(playerDatas, record.PlayerDatas);
            Assert.Equal(new[] { 1 }, record.commands.Keys.ToArray());
            var merge = Assert.IsType<CommandTeamMerge>(Assert.Single(record.commands[1]));
            Assert.Equal(99, merge.player);
            Assert.Equal(2, merge.teamToID);
            Assert.Equal(new[] { 3, 4 }, merge.teamFromIDs);
            Assert.Equal(new Vector3(1, 2, 3), merge.targetPosition);
        }

        /// <summary>
        /// BestHTTP answers a request that got no answer (here: the replay server is down) with a
        /// null response; the download still ends in the fail callback.
        /// </summary>
        [Fact]
        public void ADownloadFromAServerThatIsDownReachesTheFailCallback()
        {
            ReplayManager.CreateInstance();
            // The server is stopped after ReplayManager exists, so the download request gets no
            // answer.
            m_server.Stop();

            bool failed = false;
            bool notMatched = false;
            // The not-matched callback sets its own flag, so the assert shows which callback ran.
            ReplayManager.DownloadAndPlayGameRecord("r1", () => notMatched = true, () => failed = true);
            RunFramesUntil(() => failed || notMatched);

            Assert.True(failed);
        }
    }
}
