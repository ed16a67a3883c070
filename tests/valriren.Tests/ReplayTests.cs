using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using ZenneRex.EasyJson;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The job "replays": a game recorded through PvpEngine's IRecord hooks, saved, LZMA-compressed
    /// and uploaded by ReplayManager, then downloaded and parsed back and played. The replay server
    /// is a small listener on a free 127.0.0.1 port; GameMgr runs from the repository's Resources,
    /// with Config/ReplayConfig pointing at the listener.
    /// </summary>
    [Collection("Engine")]
    public class ReplayTests : IDisposable
    {
        private readonly string m_folder = NewFolder("replay");
        private readonly ReplayServer m_server;

        public ReplayTests()
        {
            m_server = new ReplayServer(FreePort());

            string resources = CopyResources(m_folder);
            File.WriteAllText(Path.Combine(resources, "Config", "ReplayConfig.json"),
                "{\"url\":\"" + m_server.Url + "\",\"username\":\"replay\",\"password\":\"secret\"}");
            StartEngine(m_folder);
        }

        public void Dispose()
        {
            ReplayManager.IsRecording = false;
            PvpEngine.State = PvpEngine.EngineState.NOSYNC;
            PvpEngine.Paused = false;
            GameMgr.gameType = GameType.None;
            PvpEngine.ResetPvpEngine();
            m_server.Stop();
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
            ReplayManager.IsRecording = true;
            ReplayManager.InitMiniPveRecord("MiniLevel", GameMgr.GameVersion, playerIds, playerDatas);
            PvpEngine.ResetPvpEngine();
            PvpEngine.Paused = false;
            PvpEngine.CollectCommand(new CommandTeamMerge(99, 2, new[] { 3, 4 }, new Vector3(1, 2, 3)));
            EngineHost.RunFrames(4);

            BestHTTP.HTTPResponse uploaded = null;
            ReplayManager.SaveAndUploadGameRecord("r1", GameMgr.GameVersion, (req, resp) => uploaded = resp);
            RunFramesUntil(() => uploaded != null);
            Assert.True(uploaded.IsSuccess);

            bool failed = false;
            ReplayManager.DownloadAndPlayGameRecord("r1", () => failed = true, () => failed = true);
            RunFramesUntil(() => failed || GameMgr.CurSysPara is MiniPveReplayBattlePara);

            Assert.False(failed);
            var para = (MiniPveReplayBattlePara)GameMgr.CurSysPara;
            Assert.True(PvpEngine.IsReplayMode);
            Assert.Equal("MiniLevel", para.m_levelName);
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
            m_server.Stop();

            bool failed = false;
            bool notMatched = false;
            ReplayManager.DownloadAndPlayGameRecord("r1", () => notMatched = true, () => failed = true);
            RunFramesUntil(() => failed || notMatched);

            Assert.True(failed);
        }

        /// <summary>
        /// The replay server's stand-in: keeps the uploaded record files by their file name (the
        /// record id) and hands them back on download; a request without the credentials or for an
        /// unknown id is answered 404.
        /// </summary>
        private class ReplayServer
        {
            private readonly HttpListener m_listener = new HttpListener();
            private readonly Dictionary<string, byte[]> m_records = new Dictionary<string, byte[]>();

            /// <summary>
            /// The Basic credentials of the test's ReplayConfig (replay:secret).
            /// </summary>
            private static readonly string s_authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("replay:secret"));

            public ReplayServer(int port)
            {
                Url = "http://127.0.0.1:" + port;
                m_listener.Prefixes.Add(Url + "/");
                m_listener.Start();
                Task.Run(Serve);
            }

            public string Url { get; private set; }

            public void Stop()
            {
                m_listener.Close();
            }

            private async Task Serve()
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await m_listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    byte[] answer = context.Request.Headers["Authorization"] == s_authorization
                        ? Answer(context.Request, body.ToArray()) : null;
                    context.Response.StatusCode = answer != null ? 200 : 404;
                    if (answer != null)
                    {
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                    }
                    context.Response.Close();
                }
            }

            private byte[] Answer(HttpListenerRequest request, byte[] body)
            {
                // Latin-1 keeps every byte as one char, so binary parts survive the split.
                string text = Encoding.Latin1.GetString(body);
                lock (m_records)
                {
                    switch (request.Url.AbsolutePath)
                    {
                        case "/record/upload":
                            string boundary = request.ContentType.Split("boundary=")[1].Trim('"');
                            foreach (string part in text.Split("--" + boundary))
                            {
                                int start = part.IndexOf("\r\n\r\n");
                                if (start >= 0 && part.Contains("name=recordFile"))
                                {
                                    string fileName = part.Split("filename=")[1].Split(';', '\r')[0].Trim('"');
                                    string data = part.Substring(start + 4, part.Length - start - 6);
                                    m_records[fileName] = Encoding.Latin1.GetBytes(data);
                                }
                            }
                            return new byte[0];
                        case "/record/download":
                            string recordId = WebUtility.UrlDecode(text.Split("recordId=")[1]);
                            return m_records.TryGetValue(recordId, out byte[] record) ? record : null;
                        default:
                            return null;
                    }
                }
            }
        }
    }
}
