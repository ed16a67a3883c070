/*
 * Records battle command streams and plays them back, and moves records to and from an HTTP
 * server. An Init*Record call creates the record being written. The engine then fills it through
 * the IRecord methods, because Initialize registers this instance as PvpEngine.gameRecord.
 * SaveAndUploadGameRecord serializes, LZMA-compresses and uploads the record. For playback,
 * DownloadAndPlayGameRecord fetches a record, ParseGameRecord decompresses and loads it, and
 * PlayRecord starts the battle mode matching its gameType. Every request builds its URL and
 * basic-auth credentials from replayConfig, which is only set in Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TNet;
using UnityEngine;
using SevenZip.Compression.LZMA;
using SevenZip;
using System.IO;
using ZenneRex.EasyJson;
using Object = System.Object;

namespace valriren
{
    /// <summary>
    /// The recording and replay state lives in static fields, so all callers share one current
    /// record of each kind.
    /// </summary>
    public class ReplayManager : GlobalSingleton<ReplayManager>, IRecord
    {
        // 回放的gameRecord
        private static GameRecord _replayingGameRecord;
        // 记录的gameRecord
        private static GameRecord _recordingGameRecord;

        public ReplayManager()
        {
            NeedSync = false;
        }

        /// <summary>
        /// Holds commands keyed by frame number, with one array per frame. PlayerIds and
        /// PlayerDatas are parallel arrays. PlayerDatas entries are JSON strings that PlayRecord
        /// converts into battle data objects.
        /// </summary>
        public class GameRecord
        {
            public string gameVersion = string.Empty;

            public string gameType = string.Empty;
            public string levelName = string.Empty;
            public int frameCount;

            public Dictionary<int, PvpCommand[]> commands = new Dictionary<int, PvpCommand[]>();

            public string[] PlayerIds;
            public string[] PlayerDatas;
            

            public GameRecord(){}
            public GameRecord(string _gameType,string _gameVersion, string _levelName,string[] _playerIds,string[] _playerDatas)
            {
                this.gameVersion = _gameVersion;
                this.gameType = _gameType;
                this.levelName = _levelName;
                this.PlayerIds = _playerIds;
                this.PlayerDatas = _playerDatas;
            }

            /// <summary>
            /// The binary layout is: gameVersion, gameType and levelName as length-prefixed
            /// strings, then frameCount, then the frame count, then frame number, command count and
            /// commands for each frame, then the two player arrays. Load must read these fields in
            /// exactly this order.
            /// </summary>
            public void Save(Stream stream)
            {
                var bw = new BinaryWriter(stream);
                bw.Write(this.gameVersion);
                bw.Write(this.gameType);
                bw.Write(this.levelName);
                bw.Write(this.frameCount);

                bw.Write(this.commands.Count);
                foreach (var frame in this.commands.Keys)
                {
                    bw.Write(frame);

                    var cmds = this.commands[frame];
                    bw.Write(cmds.Length);
                    for (int i = 0; i < cmds.Length; ++i)
                    {
                        PvpCommand.Serialize(bw, cmds[i]);
                    }
                }

                bw.WriteArray(PlayerIds);
                bw.WriteArray(PlayerDatas);
            }

            /// <summary>
            /// Mirrors Save field by field. Commands are added to the existing dictionary, so a
            /// fresh GameRecord should be used; a repeated frame number makes Dictionary.Add throw.
            /// </summary>
            public void Load(Stream stream)
            {
                var br = new BinaryReader(stream);
                this.gameVersion = br.ReadString();
                this.gameType = br.ReadString();
                this.levelName = br.ReadString();
                this.frameCount = br.ReadInt32();

                var commandCount = br.ReadInt32();
                while (commandCount-- > 0)
                {
                    int frameNum = br.ReadInt32();
                    var cmdLenth = br.ReadInt32();
                    var cmds = new TNet.List<PvpCommand>();
                    for (int i = 0; i < cmdLenth; ++i)
                    {
                        var cmd = PvpCommand.Deserialize(br);
                        // A command that fails to deserialize is logged and dropped, so a frame
                        // can end up with fewer commands than its written count.
                        if (cmd != null)
                        {
                            cmds.Add(cmd);
                        }
                        else
                        {
                            UniLog.LogError("Deserialize command failed");
                        }
                    }
                    // A frame whose commands all failed is left out of the dictionary entirely.
                    if (cmds.Count > 0)
                    {
                        this.commands.Add(frameNum, cmds.ToArray());
                    }
                }

                PlayerIds = br.ReadArray().Cast<string>().ToArray();
                PlayerDatas = br.ReadArray().Cast<string>().ToArray();
            }
        }

        /// <summary>
        /// Matches one JSON entry returned by the query endpoint; CheckGameRecordVersion reads only
        /// recordId and gameVersion.
        /// </summary>
        public class Info
        {
            public string recordId;
            public string deviceId;
            public string deviceVersion;
            public string gameId;
            public string gameVersion;
            public DateTime uploadTime;
        }

        /// <summary>
        /// Loaded from config in Initialize: the server base URL and the basic-auth user and
        /// password sent with every request.
        /// </summary>
        public class ReplayConfig
        {
            public string url;
            public string username;
            public string password;
        }

        // 录像检测Configd的Path
        private static readonly string _CONFIG_PATH = "Config/ReplayConfig";
        // 录像检测服务器信息
        private static ReplayConfig replayConfig;

        /// <summary>
        /// This static flag is returned by IRecord.IsRecording and gates SaveAndUploadGameRecord;
        /// nothing in this class sets it.
        /// </summary>
        public static bool IsRecording;

        /// <summary>
        /// Needs an Init*Record call first, since that creates _recordingGameRecord. A frame
        /// recorded twice throws from Dictionary.Add.
        /// </summary>
        void IRecord.AddCommands(int frame, PvpCommand[] cmds)
        {
            _recordingGameRecord.commands.Add(frame, cmds);
        }

        void IRecord.SetFrameCount(int count)
        {
            _recordingGameRecord.frameCount = count;
        }

        bool IRecord.IsRecording()
        {
            return IsRecording;
        }

        /// <summary>
        /// The three Init methods differ only in the gameType tag that PlayRecord later switches
        /// on; each call replaces any earlier recording record.
        /// </summary>
        public static void InitAsyncPvpRecord(string levelName, string gameVersion,  string[] playerIds, string[] playerDatas)
        {
            _recordingGameRecord = new GameRecord("AsyncPVP", gameVersion, levelName,playerIds,playerDatas);
        }

        public static void InitSyncPvpRecord(string levelName, string gameVersion,  string[] playerIds, string[] playerDatas)
        {
            _recordingGameRecord = new GameRecord("SyncPVP", gameVersion, levelName,playerIds,playerDatas);
        }
        public static void InitMiniPveRecord(string levelName, string gameVersion,  string[] playerIds, string[] playerDatas)
        {
            _recordingGameRecord = new GameRecord("MiniPVE", gameVersion, levelName,playerIds,playerDatas);
        }

        /// <summary>
        /// Sends a multipart POST to /record/upload with device and version fields, and the
        /// compressed record as a file part named recordFile under fileName; callback receives the
        /// response.
        /// </summary>
        private static void UploadRecord(string deviceId,
            string deviceVersion, string gameId, string gameVersion,
            string fileName, byte[] recordData, BestHTTP.OnRequestFinishedDelegate callback)
        {

            var request = new BestHTTP.HTTPRequest(new Uri(replayConfig.url + "/record/upload"),
                BestHTTP.HTTPMethods.Post, callback);
            //设置basic验证
            request.Credentials = new BestHTTP.Authentication.Credentials(
                replayConfig.username, replayConfig.password);
            request.AddField("deviceId", deviceId);
            request.AddField("deviceVersion", deviceVersion);
            request.AddField("gameId", "Siege");
            request.AddField("gameVersion", gameVersion);
            request.AddBinaryData("recordFile", recordData, fileName);

            request.Send();
        }

        private static void ListRecords(string deviceId, string deviceVersion, string gameId,
            string gameVersion, BestHTTP.OnRequestFinishedDelegate callback)
        {

            var request = new BestHTTP.HTTPRequest(new Uri(replayConfig.url + "/record/list"),
                BestHTTP.HTTPMethods.Post, callback);
            //设置basic验证
            request.Credentials = new BestHTTP.Authentication.Credentials(
                replayConfig.username, replayConfig.password);
            request.AddField("deviceId", deviceId);
            request.AddField("deviceVersion", deviceVersion);
            request.AddField("gameId", "Siege");
            request.AddField("gameVersion", gameVersion);

            request.Send();
        }
        /// <summary>
        /// These two HTTPManager settings are global, so they stay in effect for every later
        /// request, not just this download.
        /// </summary>
        private static void DownloadRecord(string recordId, BestHTTP.OnRequestFinishedDelegate callback)
        {
            BestHTTP.HTTPManager.IsCachingDisabled = true;
            BestHTTP.HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.All;

            var request = new BestHTTP.HTTPRequest(new Uri(replayConfig.url + "/record/download"),
                BestHTTP.HTTPMethods.Post, callback);
            //设置basic验证
            request.Credentials = new BestHTTP.Authentication.Credentials(
                replayConfig.username, replayConfig.password);
            request.AddField("recordId", recordId);

            request.Send();
        }

        //Sevenzen压缩
        private static byte[] _Compress(byte[] inputData)
        {
            //压缩参数
            Int32 dictionary = 1 << 23;//字典大小
            Int32 posStateBits = 2;
            Int32 litContextBits = 3; // for normal files
            Int32 litPosBits = 0;
            Int32 algorithm = 2;//2 =  normal,1 = fast
            Int32 numFastBytes = 128;//0~273
            string mf = "bt4";//bt4 = normal, hc4 = fast

            // With an end marker written, the size header becomes -1, and the decoder learns where
            // the data ends from the marker rather than from a length.
            Boolean eos = true;
            Boolean stdInMode = false;

            // Property IDs and the values in the properties array are paired by position, so both
            // arrays must stay in the same order.
            CoderPropID[] propIDs =
                        {
                            CoderPropID.DictionarySize,
                            CoderPropID.PosStateBits,
                            CoderPropID.LitContextBits,
                            CoderPropID.LitPosBits,
                            CoderPropID.Algorithm,
                            CoderPropID.NumFastBytes,
                            CoderPropID.MatchFinder,
                            CoderPropID.EndMarker
                        };

            Object[] properties =
                    {
                        (Int32)(dictionary),
                        (Int32)(posStateBits),
                        (Int32)(litContextBits),
                        (Int32)(litPosBits),
                        (Int32)(algorithm),
                        (Int32)(numFastBytes),
                        mf,
                        eos
                    };


            MemoryStream inputStream = new MemoryStream(inputData);

            var outStream = new MemoryStream();
            var encoder = new SevenZip.Compression.LZMA.Encoder();
            encoder.SetCoderProperties(propIDs, properties);
            // The output is 5 property bytes, then an 8-byte size, then the compressed data: the
            // exact layout _Decompress reads back.
            encoder.WriteCoderProperties(outStream);
            Int64 fileSize;
            if (eos || stdInMode)
                fileSize = -1;
            else
                fileSize = inputStream.Length;
            // Writes the size least significant byte first; for -1 all eight bytes are 0xFF.
            for (int i = 0; i < 8; i++)
                outStream.WriteByte((Byte)(fileSize >> (8 * i)));
            // Passing -1 sizes encodes the whole input stream.
            encoder.Code(inputStream, outStream, -1, -1, null);
            return outStream.ToArray();
        }

        //Sevenzen解压缩
        private static byte[] _Decompress(byte[] compressed)
        {

            SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
            var inputStream = new MemoryStream(compressed);
            var outStream = new MemoryStream();
            byte[] properties = new byte[5];
            // The first five bytes are the coder properties written by WriteCoderProperties.
            if (inputStream.Read(properties, 0, 5) != 5)
                throw new System.Exception("input .lzma is too short");
            decoder.SetDecoderProperties(properties);
            Int64 outSize = 0;
            // Rebuilds the little-endian size. For data from _Compress this yields -1, which
            // leaves the length to the end marker.
            for (int i = 0; i < 8; i++)
            {
                Int32 v = inputStream.ReadByte();
                if (v < 0)
                    throw new System.Exception("Can't Read 1");
                outSize |= ((Int64)(Byte)v) << (8 * i);
            }
            // Everything after the 13 header bytes is compressed payload.
            Int64 compressedSize = inputStream.Length - inputStream.Position;
            decoder.Code(inputStream, outStream, compressedSize, outSize, null);
            return outStream.ToArray();
        }

        //恢复录像
        public static GameRecord ParseGameRecord(byte[] recordRaw)
        {

            // This is the reverse of the upload path: the LZMA data is decompressed into memory,
            // then parsed with GameRecord.Load.
            byte[] decRecord = _Decompress(recordRaw);
            var ms = new MemoryStream(decRecord);

            var record = new GameRecord();
            record.Load(ms);

            return record;
        }

        /// <summary>
        /// Copies each frame's command array into PvpEngine._commandsIn and sets
        /// PvpEngine._receivedFrames to the recorded frame count.
        /// </summary>
        public static void LoadGameRecord(GameRecord record)
        {
            _replayingGameRecord = record;

            var iter = _replayingGameRecord.commands.GetEnumerator();
            while (iter.MoveNext())
            {
                PvpEngine._commandsIn.Add(iter.Current.Key, iter.Current.Value);
            }

            PvpEngine._receivedFrames = _replayingGameRecord.frameCount;
        }

        /// <summary>
        /// On a successful response, the record is parsed and, when PvpEngine.versionCheck is on,
        /// must match GameMgr.GameVersion exactly, or notmatch_callback runs instead of playback. A
        /// null or failed response calls download_fail_callback.
        /// </summary>
        public static void DownloadAndPlayGameRecord(string recordId, Action notmatch_callback, Action download_fail_callback)
        {
            DownloadRecord(recordId, (req, resp) =>
            {
                if (resp != null && resp.IsSuccess)
                {
                    GameRecord gr = ParseGameRecord(resp.Data);

                    if (PvpEngine.versionCheck && (gr.gameVersion != GameMgr.GameVersion))
                    {
                        if (notmatch_callback != null)
                            notmatch_callback();
                        return;
                    }

                    PlayRecord(gr);
                }
                else
                {
                    if (download_fail_callback != null)
                    {
                        download_fail_callback();
                    }
                }

            });
        }

        /// <summary>
        /// Sets the engine to Replay before anything else. A null argument falls back to the stored
        /// replay record. A gameType matching none of the three tags changes only the engine state.
        /// </summary>
        public static void PlayRecord(GameRecord gameRecord = null)
        {
            PvpEngine.State = PvpEngine.EngineState.Replay;
      
            if (gameRecord == null && _replayingGameRecord != null)
            {
                gameRecord = _replayingGameRecord;
            }
            if (gameRecord.gameType == "AsyncPVP")
            {
                // In AsyncPVP and MiniPVE records, index 0 holds the local player's data and index
                // 1 the opponent's.
                PlayerBattleData PlayerData = gameRecord.PlayerDatas[0].ToObject<PlayerBattleData>();
                AsyncPvpData enemyData = gameRecord.PlayerDatas[1].ToObject<AsyncPvpData>();
                ASyncPvPReplayBattlePara param = new ASyncPvPReplayBattlePara(gameRecord.levelName,PlayerData,enemyData,gameRecord);
                GameMgr.SwitchSys(param);
            }
            else if (gameRecord.gameType == "MiniPVE")
            {
                PlayerBattleData PlayerData = gameRecord.PlayerDatas[0].ToObject<PlayerBattleData>();
                MiniLVResultConfig EnemyData = gameRecord.PlayerDatas[1].ToObject<MiniLVResultConfig>();
                MiniPveReplayBattlePara param = new MiniPveReplayBattlePara(gameRecord.levelName, EnemyData, PlayerData,gameRecord);
                GameMgr.SwitchSys(param);
            }
            else if (gameRecord.gameType == "SyncPVP")
            {
                Dictionary<int, PlayerBattleData> PlayersData = new Dictionary<int, PlayerBattleData>();
                // Each id is parsed as an int and keys that player's data; for example, ids
                // {"3","7"} map PlayerDatas[0] to 3 and PlayerDatas[1] to 7. PlayerDatas must be
                // at least as long as PlayerIds.
                for (int i = 0; i < gameRecord.PlayerIds.Length; i++)
                {
                    PlayersData[int.Parse(gameRecord.PlayerIds[i])] = gameRecord.PlayerDatas[i].ToObject<PlayerBattleData>();
                }
                SyncPvPReplayBattlePara param = new SyncPvPReplayBattlePara(gameRecord.levelName, PlayersData, gameRecord);
                GameMgr.SwitchSys(param);
            }
        }


        private static void ListRecord(string recordId, BestHTTP.OnRequestFinishedDelegate callback)
        {
            var request = new BestHTTP.HTTPRequest(new System.Uri(replayConfig.url + "/record/list"),
                BestHTTP.HTTPMethods.Post, callback);
            //设置basic验证
            request.Credentials = new BestHTTP.Authentication.Credentials(
                replayConfig.username, replayConfig.password);
            request.AddField("recordId", recordId);

            request.Send();
        }

        /// <summary>
        /// The ids are sent as one comma-joined field; for example, {"a","b"} becomes "a,b".
        /// </summary>
        private static void queryRecord(string[] recordIds, BestHTTP.OnRequestFinishedDelegate callback)
        {
            var request = new BestHTTP.HTTPRequest(new System.Uri(replayConfig.url + "/record/query"),
                BestHTTP.HTTPMethods.Post, callback);
            //设置basic验证
            request.Credentials = new BestHTTP.Authentication.Credentials(
                replayConfig.username, replayConfig.password);
            string recordIdsString = string.Join(",", recordIds);
            request.AddField("recordIds", recordIdsString);

            request.Send();
        }
        public delegate void LoadSetting(GameRecord gameRecord);
        public delegate void OnGameRecordVersionCheck(Dictionary<string,bool> checkResult);
        /// <summary>
        /// Maps each returned recordId to whether its version equals GameMgr.GameVersion. Ids the
        /// server does not return are absent from the result. The callback gets an empty dictionary
        /// when the request fails.
        /// </summary>
        public static void CheckGameRecordVersion(string[] recordIds, OnGameRecordVersionCheck callback)
        {
            queryRecord(recordIds, (req, resp) =>
            {
                
                var result = new Dictionary<string, bool>();

                if (resp.IsSuccess)
                {
                    var infoList = EasyJson.ToObject<Info[]>(System.Text.Encoding.UTF8.GetString(resp.Data));
                    if (infoList != null)
                    {
                        for (int i = 0; i < infoList.Length;i++)
                        {
                            result.Add(infoList[i].recordId, infoList[i].gameVersion == GameMgr.GameVersion);
                        }
                    }
                }
                else
                {
                    UniLog.LogError("List record failed:" + resp.StatusCode + resp.Message);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });

        }
        /// <summary>
        /// Returns without uploading, and without calling callback, when IsRecording is false.
        /// Otherwise the record is serialized into memory and compressed, then uploaded with
        /// recordId as the file name.
        /// </summary>
        public static void SaveAndUploadGameRecord(string recordId, string gameVersion, BestHTTP.OnRequestFinishedDelegate callback)
        {
            if (!IsRecording)
            {
                return;
            }

            //暂用网络存储代替实际存储
            MemoryStream ms = new MemoryStream();
            _recordingGameRecord.Save(ms);
            MemoryStream dms = new MemoryStream();
            byte[] rd = _Compress(ms.ToArray());

            UploadRecord(PvpEngine.DeviceId, PvpEngine.DeviceVersion, PvpEngine.GameId, gameVersion, recordId, rd, callback);

            // The memory stream can be closed once UploadRecord returns, because ToArray already
            // copied its bytes.
            ms.Close();
            dms.Close();
        }

        #region main

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Every HTTP helper reads url and credentials from this config, so Initialize must run
            // before any of them.
            replayConfig = UtilConfig.Read<ReplayConfig>(_CONFIG_PATH);

            // Registers this instance as the engine's IRecord, so the engine's recording calls
            // arrive in AddCommands and SetFrameCount.
            PvpEngine.gameRecord = this;
        }

        #endregion
    }
}
