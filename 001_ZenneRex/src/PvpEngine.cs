/*
 * Runs a fixed-rate logical frame loop on top of Unity's frame loop, for local play, networked
 * sync play and replay. Each LateUpdate decides from the engine state and the number of buffered
 * command frames whether to run one logical frame. A logical frame advances PvpTime, updates the
 * registered coroutine and invoke objects, executes the commands stored for the current played
 * frame, and then sends or re-queues the commands collected by CollectCommand. Incoming frames
 * arrive through OnSyncCommands. _receivedFrames minus _playedFrames is the backlog. In sync mode
 * a heartbeat flushes outgoing commands once a second, and every tenth frame a hash of the debug
 * log is sent for comparison.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;

public class PvpEngine : MonoBehaviour {
    /// <summary>
    /// PAUSE, RUNNING and Replay share values with NOSYNC, SYNC and REPLAY, so code that compares
    /// or switches on either name matches both.
    /// </summary>
    public enum EngineState {
        NOSYNC = 1,
        SYNC
        , REPLAY,
        PAUSE = NOSYNC, RUNNING = SYNC, Replay = REPLAY };
    private static EngineState _engineState = EngineState.NOSYNC;
    public static EngineState State {
        get { return _engineState; }
        // Sync mode doubles Unity's target frame rate, for example to 60 at the default of 30, so
        // that LateUpdate gets more chances than the logical rate to run a frame and catch up.
        // Replay and no-sync use the logical rate itself.
        set {
            if (_engineState != value) {
                _engineState = value;
                if (_engineState == EngineState.NOSYNC || _engineState == EngineState.REPLAY) {
                    Application.targetFrameRate = _logicalFrameRate;
                }
                else if (_engineState == EngineState.SYNC) {
                    Application.targetFrameRate = _logicalFrameRate * 2;
                }
            }
        }
    }
    public static bool IsReplayMode {
        get { return _engineState == EngineState.REPLAY; }
    }
    public static bool IsSyncMode {
        get { return _engineState == EngineState.SYNC; }
    }

    public static bool versionCheck = true;
    public static bool enableLogHash = true;
    private static PvpEngine _instance;
    public static PvpEngine Instance {
        get { return _instance; }
    }

    private static ushort _logicalFrameRate = 30;
    public static ushort LogicalFrameRate {
        get { return _logicalFrameRate; }
        // Zero is ignored, so the division below never runs with a zero divisor. The cached frame
        // length is updated together with the rate.
        set {
            if (value > 0) {
                _logicalFrameRate = value;
                _frameLength = 1.0f / value;
            }
        }
    }

    private static float _frameLength = 0;
    private static float FrameLength
    {
        get
        {
            // A zero value means nothing is cached yet, so the length is computed from the current
            // rate. At 30 this gives about 0.0333 seconds.
            if (_frameLength == 0)
            {
                _frameLength = 1.0f / _logicalFrameRate;
            }
            return _frameLength;
        }
    }

    //How much frames of commands are buffered
    private static int _commandBufferLen = 5;//5 logicalFrame
    public static int CommandBufferLen
    {
        get { return _commandBufferLen; }
        // Negative values are ignored. Zero makes sync mode run a frame whenever at least one
        // frame is buffered.
        set { if (value >= 0) _commandBufferLen = value; }
    }

    //Variables to control the gaming engine status
    private static bool _skipRender = false;
    public static bool SkipRender
    {
        get { return _skipRender; }
        set
        {
            if (_skipRender != value) {
                _skipRender = value;
            }
        }
    }

    private static bool _paused = false;
    public static bool Paused
    {
        get { return _paused; }
        set {
            if (_paused != value) {
                _paused = value;
                // Clearing the FPS start time on resume makes the next UpdateFPS call start a new
                // one-second window, so the paused time is not counted.
                if (!_paused) {
                    _fpsStartTime = 0;
                }
            }
        }
    }

	private void HotKey() {
		// In sync mode S toggles the client's command sync. P flips the paused field and saves the
		// debug log whenever it pauses.
		if (Input.GetKeyDown(KeyCode.S)) {
			if (IsSyncMode) {
				if (TNManager.client.IsSyncStarted) {
					TNManager.client.SyncCommandsStop();
				} else {
					TNManager.client.SyncCommandsStart();
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.P)) {
			_paused = !_paused;
			if (_paused) {
				PvpDebug.Save();
			}
		}
	}

	public static string DeviceId {
		get {
            string id = SystemInfo.deviceUniqueIdentifier;
			return id;
		}
	}
	public static string DeviceVersion {
		get {
			return SystemInfo.operatingSystem;
		}
	}
	public static string GameId {
		get {
			return "Siege";
		}
	}

    private static float _heartBeatTime = 0;
    private static float _accumilatedTime = 0;
    private void LateUpdate() {
		HotKey();
        // A logical frame runs only when the state's case clears this flag, so pausing or an
        // unknown state leaves it set.
        _skipUnityFrame = true;
        if (!Paused) {
            switch (_engineState) {
            case EngineState.NOSYNC:
                _skipUnityFrame = false;
                break;
            case EngineState.SYNC:
                //Catch up with the server
                if (PvpTime.frameCount != 0 || CommandsInBuffer > CommandBufferLen) {
                    // When the backlog exceeds the limit, one logical frame runs per Unity frame
                    // with no pacing. With 10 received and 4 played (backlog 6 > 5), every
                    // LateUpdate runs a frame until the backlog drops to 5.
                    if (CommandsInBuffer > CommandBufferLen) {
                        _skipUnityFrame = false;
                        _accumilatedTime = 0;
                    }
                    else {
                        // Otherwise frames are paced by the accumulated real time. One runs when
                        // more than one logical frame length has passed and at least one frame is
                        // buffered. Subtracting rather than zeroing keeps the remainder for the
                        // next interval.
                        _accumilatedTime += Time.deltaTime;
                        if (CommandsInBuffer > 0 && _accumilatedTime > (1.0f / _logicalFrameRate)) {
                            _accumilatedTime -= (1.0f / _logicalFrameRate);
                            _skipUnityFrame = false;
                        }
                    }
                }

                _heartBeatTime += Time.deltaTime;
                if (_heartBeatTime > 1.0f)
                {
                    SendHeartBeat();
                    _heartBeatTime = 0;
                }
                // The hash is taken only on Unity frames that run a logical frame, at frame counts
                // divisible by 10. It stops after the server has reported one mismatch.
                if (enableLogHash && !_skipUnityFrame && (PvpTime.frameCount % 10) == 0 && !differentLogFound)
                {
                    SendLogHash();
                }
                break;
            case EngineState.REPLAY:
                // Replay runs one logical frame per Unity frame for as long as buffered frames
                // remain.
                if (CommandsInBuffer > 0) {
                    _skipUnityFrame = false;
                }
                break;
            default:
                break;
            }

            if (!_skipUnityFrame) {
                LogicalFrame();
            }
        }

        // Component updates run every Unity frame, even while paused or when no logical frame
        // runs.
        ComUpdate();
        ComLateUpdate();
    }
	void ComUpdate() {
		for (int i = 0; i < comUpdateCount; ++i) {
			// Empty slots are skipped, so a cleared entry below the count does not stop the loop.
			if ( null == m_PvpComUpdateList[i])
				continue;
			m_PvpComUpdateList[i].ComUpdate();
		}
	}
	void ComLateUpdate() {
		for (int i = 0; i < comLateUpdateCount; ++i) {
			if (null == m_PvpComLateUpdateList[i])
				continue;
			m_PvpComLateUpdateList[i].ComLateUpdate();
		}
	}

    private static bool _skipUnityFrame = true;
    public static bool SkipUnityFrame {
        get { return _skipUnityFrame; }
    }

    /// <summary>
    /// Maps a frame number to the commands to execute on that frame. Frames without commands have
    /// no entry.
    /// </summary>
    public static Dictionary<int, PvpCommand[]> _commandsIn = new Dictionary<int, PvpCommand[]>();
    private static List<PvpCommand> _commandsOut = new List<PvpCommand>();

    private static int _playedFrames = 0;//Frames that has been forwarded, at synced mode, it does not guareend the PvpTime is sync to _playedFrames
    public static int _receivedFrames = 0;
	/// <summary>
	/// The number of received frames not yet played. This count drives the catch-up and replay
	/// decisions in LateUpdate.
	/// </summary>
	public static long CommandsInBuffer {
        get { return _receivedFrames - _playedFrames; }
    }

    //Manage the update of late-update
    private static List<IPvpUpdateInterface> _coroutineUpdates = new List<IPvpUpdateInterface>();
    public static bool IsCoroutineUpdateRegistered(IPvpUpdateInterface mono)
    {
        return _coroutineUpdates.Contains(mono);
    }
    public static void RegisterUpdateCoroutine(IPvpUpdateInterface mono)
    {
		if (mono != null)
        {
            // Duplicates and nulls are ignored, so each object is updated at most once per logical
            // frame.
            if (!_coroutineUpdates.Contains(mono))
            {
                _coroutineUpdates.Add(mono);
            }
        }
    }

    private static List<IPvpUpdateInterface> _invokeUpdates = new List<IPvpUpdateInterface>();
    public static void RegisterUpdateInvoke(IPvpUpdateInterface mono)
    {
		if (mono != null)
        {
            if (!_invokeUpdates.Contains(mono))
            {
                _invokeUpdates.Add(mono);
            }
        }
    }

    private static void UpdateCoroutines()
    {
        for (int i = 0; i < _coroutineUpdates.Count; ++i)
        {
            var go = _coroutineUpdates[i];
            if (go != null)
            {
                go.UpdateCoroutine();
            }
        }
    }

    private static void UpdateInvokes()
    {
        for (int i = 0; i < _invokeUpdates.Count; ++i)
        {
            var go = _invokeUpdates[i];
            if (go != null)
            {
	            go.UpdateInvoke();
            }
        }
    }

    /// <summary>
    /// Clears command queues, registered updaters, pending log hashes and component lists, and
    /// rewinds both frame counters, time and the random seed so that a new session starts from
    /// frame zero.
    /// </summary>
    public static void ResetPvpEngine() {

        _coroutineUpdates.Clear();
        _invokeUpdates.Clear();
        _coroutineUpdates.Clear();

        _commandsIn.Clear();
        _commandsOut.Clear();
        frameLogs.Clear();
		clearComList ();

        _playedFrames = 0;
        _receivedFrames = 0;

        PvpTime.ResetTime();
        PseudoRandom.ResetSeed();
    }

    public static IRecord gameRecord = null;

    private static long _fpsStartTime = 0;
    private static int _fpsStartFrame;
    private static string _fps;
    public static string FPS {
		get { return _fps; }
    }
    private static void UpdateFPS() {
        if (_fpsStartTime == 0) {
            _fpsStartTime = DateTime.UtcNow.Ticks;
            _fpsStartFrame = PvpTime.frameCount;
        }
        else {
            var nowTicks = DateTime.UtcNow.Ticks;
            var totalTicks = nowTicks - _fpsStartTime;
            // DateTime ticks are 100 ns, so 10^7 ticks is one second. For example, 31 frames over
            // 1.02e7 ticks gives 31 * 1e7 / 1.02e7 ≈ 30.39, which is stored as "30.39".
            if (totalTicks > 10 * 1000 * 1000) {//1s interval
                var totalFrames = PvpTime.frameCount - _fpsStartFrame;
                float result = totalFrames * 1E7f / totalTicks;
                _fps = String.Format("{0:F2}", result);
                _fpsStartTime = nowTicks;
                _fpsStartFrame = PvpTime.frameCount;
            }
        }
    }

    /// <summary>
    /// Packet layout: frame number, command count, then each serialized command in order.
    /// </summary>
    private static void SyncCommands(List<PvpCommand> commands, int frame) {
        var writer = TNManager.BeginSend(TNet.Packet.SyncCommands);
        writer.Write(frame);
        writer.Write(commands.Count);
        for (int i = 0; i < commands.Count; ++i) {
            PvpCommand.Serialize(writer, commands[i]);
        }
        TNManager.EndSend();
    }

	static Dictionary<int, string> frameLogs = new Dictionary<int, string>();

    public static string GetMD5(string sDataIn) {
        MD5CryptoServiceProvider oMD5Hasher = new MD5CryptoServiceProvider();
        byte[] bytValue, bytHash;

        bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);
        bytHash = oMD5Hasher.ComputeHash(bytValue);
        oMD5Hasher.Clear();

        // Each byte becomes two hex digits, padded so that 0x0A gives "0A". The 16 MD5 bytes give
        // 32 characters, which are then lowercased.
        string sHash = "";
        for (int i = 0; i < bytHash.Length; i++) {
            sHash += bytHash[i].ToString("X").PadLeft(2, '0');
        }
        return sHash.ToLower();
    }

	static void SendLogHash() {
		string text = PvpDebug.Log2String ();
		string hash = GetMD5 (text);
        TNManager.client.SyncLogHash(hash, PvpTime.frameCount);
		// The full text is kept by frame so that OnSyncLog can upload it if the server reports a
		// mismatch. The entry is removed once the server answers.
		frameLogs.Add (PvpTime.frameCount, text);
	}

    private static void SendHeartBeat() {
        if (IsSyncMode && TNManager.isInChannel)
        {
            // Sends even an empty list, tagged with the current played frame, once a second while
            // in a channel. Commands collected since the last send go out here too.
            SyncCommands(_commandsOut, _playedFrames);
            _commandsOut.Clear();
        }
    }

    /// <summary>
    /// In sync mode collected commands go to the server and come back through OnSyncCommands. In
    /// no-sync mode they are stored under the next frame and counted as received straight away, so
    /// commands collected during frame N run on frame N+1.
    /// </summary>
    private static void SendCommands() {
        if (IsSyncMode) {
            if (_commandsOut.Count > 0) {
                SyncCommands(_commandsOut, _playedFrames);
                _commandsOut.Clear();
            }
        }
        else if (_engineState == EngineState.NOSYNC) {
            if (_commandsOut.Count > 0) {
                _commandsIn.Add(_receivedFrames + 1, _commandsOut.ToArray());
                _commandsOut.Clear();
            }
            ++_receivedFrames;
        }
    }


	public static void JoinChannel(int channelID, string levelName, ushort syncRate, string channelInfo) {
		TNManager.JoinChannel (channelID, levelName, syncRate, channelInfo);
	}
	public static void CreateChannel(string level, int playerLimit, string password, ushort syncRate, string channelInfo) {
		TNManager.CreateChannel(level, false, playerLimit, password, syncRate, channelInfo);
	}

	public static void CollectCommand(PvpCommand command) {
        _commandsOut.Add(command);
    }

    private static void ExecuteCommands() {
        var commands = FrameCommands;
        if (commands != null) {
            for (int i = 0; i < commands.Length; ++i) {
                commands[i].Execute();
            }
        }
    }

    /// <summary>
    /// This getter has side effects. It removes the current frame's commands, records them when a
    /// recording is active, and advances _playedFrames even when the frame had no commands.
    /// </summary>
    private static PvpCommand[] FrameCommands {
        get {
            PvpCommand[] commands = null;
            if (_commandsIn.ContainsKey(_playedFrames)) {
                commands = _commandsIn[_playedFrames];
                _commandsIn.Remove(_playedFrames);
                if (gameRecord != null && gameRecord.IsRecording()) {
                    gameRecord.AddCommands(_playedFrames, commands);
                }
            }
            ++_playedFrames;
            if (gameRecord != null && gameRecord.IsRecording()) {
                gameRecord.SetFrameCount(_playedFrames);
            }
            return commands;
        }
    }

    /// <summary>
    /// Order matters: time advances first, updaters see the new time, the frame's commands execute,
    /// and commands collected during this frame are sent last.
    /// </summary>
    private void LogicalFrame() {
        PvpTime.UpdateTime();
        UpdateFPS();
        UpdateCoroutines();
        UpdateInvokes();
        ExecuteCommands();

        SendCommands();
    }

    /// <summary>
    /// A non-empty level name pauses logical frames through the Paused setter.
    /// </summary>
    public static void OnPreLoadLevel(string levelName) {
        if (!string.IsNullOrEmpty(levelName)) {
            Paused = true;
        }
    }

    public static Action LevelLoadCallback = null;

    private void Awake() {
        // Keeps a single instance. A later copy destroys its own GameObject, and only the first
        // registers the packet handlers and survives level loads.
        if (_instance != null) {
            Destroy(gameObject);
        }
        else {
            _instance = this;

            TNManager.SetPacketHandler(TNet.Packet.SyncCommands, OnSyncCommands);
			TNManager.client.onPreLoadLevel = OnPreLoadLevel;
			TNManager.SetPacketHandler(TNet.Packet.ResponseSyncLogHash, OnSyncLog);

			ObjectExtend.DontDestroyOnLoad (gameObject);
        }
		Application.targetFrameRate = 30;
    }


	static bool differentLogFound = false;

	/// <summary>
	/// The reply carries a match flag and a frame number. On a mismatch the stored log is prefixed
	/// with device and game details, uploaded, and further hashing is turned off.
	/// </summary>
	void OnSyncLog(TNet.Packet response, BinaryReader reader, IPEndPoint source)
	{
		bool ok = reader.ReadBoolean ();
		int frame = reader.ReadInt32 ();
		if (!frameLogs.ContainsKey (frame)) {
			Debug.LogError ("this should not happen");
			return;
		}
		if (!ok) {
			differentLogFound = true;
			var content = frameLogs [frame];
			content = "DeviceId: " + DeviceId + "\nDeviceVersion: " + DeviceVersion + "\nGameId: " + GameId + "\n" + content;
			TNManager.client.SyncLog (content, frame);
		}
		frameLogs.Remove (frame);
	}

	/// <summary>
	/// Every packet counts as one received frame, even one with no valid commands, so _playedFrames
	/// stays aligned with the server's frame sequence. Commands that deserialize to null are
	/// dropped.
	/// </summary>
	private void OnSyncCommands(TNet.Packet response, BinaryReader reader, IPEndPoint source) {
		int count = reader.ReadInt32 ();
        List<PvpCommand> commands = new List<PvpCommand>();
        for (int i = 0; i < count; ++i) {
            var command = PvpCommand.Deserialize(reader);
            if (command != null) {
                commands.Add(command);
            }
        }
        if (commands.Count > 0) {
            _commandsIn.Add(_receivedFrames, commands.ToArray());
        }
        ++_receivedFrames;
    }

	void Start() {
        StartCoroutine(SaveLog());
    }
	bool isQuiting;
	void OnApplicationQuit() {
		isQuiting = true;
	}

    /// <summary>
    /// Every three seconds the debug log is saved, except in sync mode while log hashing is on. The
    /// loop ends after OnApplicationQuit sets the flag.
    /// </summary>
    IEnumerator SaveLog() {
        while (!isQuiting) {
			yield return new WaitForSeconds(3);
			if (!enableLogHash || State != EngineState.SYNC) {
				PvpDebug.Save();
			}
		}
    }

	/// <summary>
	/// Fixed-capacity slot arrays: 10000 slots for update and 5000 for late update. Only the slots
	/// below each count are visited.
	/// </summary>
	static PvpComBehaviour[] m_PvpComUpdateList = new PvpComBehaviour[10000];
	static int comUpdateCount = 0;
	static PvpComBehaviour[] m_PvpComLateUpdateList = new PvpComBehaviour[5000];
	static int comLateUpdateCount = 0;

	public static void registerUpdate(PvpComBehaviour comBehaviour) {
		// An index of -1 marks an unregistered behaviour. Registering takes the next slot and
		// stores its index on the behaviour, so a second call does nothing. When the array is
		// full, an error is logged and the behaviour stays unregistered.
		if (-1 == comBehaviour.comUpdateIndex) {
			if (comUpdateCount >= m_PvpComUpdateList.Length) {
				Debug.LogError (" PvpComBehaviour count exceed : " + m_PvpComUpdateList.Length + "!!!!!");
				return;
			}
			comBehaviour.comUpdateIndex = comUpdateCount;
			comUpdateCount++;
			m_PvpComUpdateList [comBehaviour.comUpdateIndex] = comBehaviour;
		}
	}
	public static void registerLateUpdate(PvpComBehaviour comBehaviour) {
		if (-1 == comBehaviour.comLateUpdateIndex) {
			if (comLateUpdateCount >= m_PvpComLateUpdateList.Length) {
				Debug.LogError (" PvpComBehaviour count exceed : " + m_PvpComLateUpdateList.Length + "!!!!!");
				return;
			}
			comBehaviour.comLateUpdateIndex = comLateUpdateCount;
			comLateUpdateCount++;
			m_PvpComLateUpdateList [comBehaviour.comLateUpdateIndex] = comBehaviour;
		}
	}

	/// <summary>
	/// Nulls only the used slots and resets the counts, so the next registration starts again at
	/// slot 0.
	/// </summary>
	static void clearComList() {
		for(int i = 0; i < comUpdateCount; ++i) {
			m_PvpComUpdateList [i] = null;
		}
		comUpdateCount = 0;
		for(int i = 0; i < comLateUpdateCount; ++i) {
			m_PvpComLateUpdateList [i] = null;
		}
		comLateUpdateCount = 0;
	}
}
