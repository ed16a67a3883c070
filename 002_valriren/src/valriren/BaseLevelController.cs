/*
 * Runs a battle level. Init resets PvP state and creates the per-level singletons, then hooks
 * touch input, starts the level, subscribes OnGameOver to GameMgr.GameOverCallback, sets the game
 * to Playing and separates the local player from the opponents. Each level update checks for game
 * over at most once per gameOverCheckInterval of PvpTime. The result comes from player defeat, or
 * from VictoryPointManager.IsWin when that singleton exists. OnLevelQuit ends the level and
 * unsubscribes OnGameOver, which subclasses override to show results.
 */
using UnityEngine;
using valriren.UI;
using System.Collections.Generic;

namespace valriren
{
	public class BaseLevelController : AbstractLevelController
	{
		/// <summary>
		/// PvpTime.time of the last game-over check; it starts at 0, so the first check runs once
		/// PvpTime.time passes gameOverCheckInterval.
		/// </summary>
		float preCheckTime;
		float gameOverCheckInterval=2.0f;

		/// <summary>
		/// Holds the same List object as PlayerManager.playerList, so removing the local player
		/// during init removes it from that list as well.
		/// </summary>
		protected List<Player> opponentPlayers;
		protected Player localPlayer;

		/// <summary>
		/// Resets the engine and mono state before this level's singletons are created.
		/// </summary>
		protected override void Init_PreApplyData()
		{
			PvpEngine.ResetPvpEngine();			
			PvpSyncBehaviour.ResetMono();
			InitLevelSingleton();
		}

		protected override void Init_PostApplyData()
		{
			InitEasyTouchDelegate();
    
			LevelManager.Instance.LevelStart();

			GameMgr.GameOverCallback += OnGameOver;

			GameMgr.gameState = GameState.Playing;

			opponentPlayers = PlayerManager.playerList;
			localPlayer = PlayerManager.localPlayer;
			// playerList may be null; opponentPlayers then stays null, and IsPlayerDefeated(List)
			// counts a null list as defeated.
			if(opponentPlayers != null)
			{
				opponentPlayers.Remove(localPlayer);
			}
		}

		// 数据交换在这个阶段进行
		protected override void Init_ApplyData()
		{
			GameMgr.Data.levelRewards=null;
		}
		public override void OnLevelLoaded()
		{
			PvpEngine.Paused = false;
		}
		public override void OnStart()
		{

		}
		public override void OnLevelUpdate()
		{			
			// The comparison is strict. With an interval of 2.0 and the last check at 10.0, the
			// next check runs on the first update after time 12.0.
			if(PvpTime.time - preCheckTime > gameOverCheckInterval)
			{
				CheckGameOver();
				preCheckTime = PvpTime.time;
			}
		}
		public override void OnLevelQuit()
		{
			LevelManager.Instance.LevelEnd();
			GameMgr.GameOverCallback -= OnGameOver;
		}
		/// <summary>
		/// PreloadSetting must be created before its Instance.Preload is called on the last line.
		/// </summary>
		void InitLevelSingleton ()
		{
			LevelSingleton<PlayerManager>.CreateInstance ();
			LevelSingleton<PoolToolManager>.CreateInstance ();
			AIAreaGroupMgr.CreateInstance ();
			AITeamMgr.CreateInstance ();
			LevelSingleton<UnitManager>.CreateInstance ();
			LevelSingleton<NodeCanvas.MonoManager>.CreateInstance ();
			LevelSingleton<NodeCanvas.LocalMonoManager>.CreateInstance ();
			LevelSingleton<HintManager>.CreateInstance ();
			LevelSingleton<EffectManager>.CreateInstance ();
			LevelSingleton<QueueUpdator>.CreateInstance ();
			LevelSingleton<FOWSystem>.CreateInstance ();
			LevelSingleton<WarOfChunkSys>.CreateInstance ();
			LevelSingleton<OcclusionPenetrateManager> .CreateInstance ();
			LevelSingleton<PreloadSetting>.CreateInstance ();
			LevelSingleton<PreloadSetting>.Instance.Preload ();
		}

		protected void InitEasyTouchDelegate()
		{
			GameObject easyTouchDelegate = new GameObject ("EasyTouchDelegate");
			easyTouchDelegate.AddComponent<UI_EasyTouchDelegate> ();

			UtilGO.Load ("UI/Common/EasyTouch");
		}

		/// <summary>
		/// Loads the battle UI prefab only when no UI_Battle is already in the scene, then zeroes
		/// its local position.
		/// </summary>
		protected void LoadBattleUI()
		{
			UniLog.LogWarning(Time.time + "---------------------LoadBattleUI ----------------------------");

			var battleUI=GameObject.FindObjectOfType<UI_Battle> ();
			if (!battleUI) {
				var battelGO=UtilGO.Load (SiegeConfig.UIPrefab_Battle);
				battelGO.transform.localPosition = Vector3.zero;
			}
		}

		protected void CreateBattleGameObject()
		{
			GameObject battleGameObject = new GameObject("BattleGameObject");
			battleGameObject.AddComponent<BattleBehaviour>();
			// NGUITools.AddMissingComponent adds UI_UnitUIManager only if the object lacks one.
			NGUITools.AddMissingComponent<UI_UnitUIManager>(battleGameObject);
		}


		protected void InitTeamPutIn()
		{
			Player player = PlayerManager.localPlayer;
			// Subscribes only when both the local player and its teamManager exist, so the summary
			// stat hears of the first team put in.
			if (player && player.teamManager) {
				player.teamManager.OnTeamFirstPutIn += LevelManager.Instance.SummaryStat.onTeamStart;
			}
		}

		protected bool IsPlayerDefeated(List<Player> players)
		{
			// A null or empty list counts as defeated. Otherwise one undefeated player is enough
			// to return false; for example, with [defeated, alive] the loop returns false at the
			// second player.
			if (players == null || players.Count == 0) {
				return true;
			}
			foreach (Player p in players) {
				// 只有所有玩家都失败了，游戏才结束
				if (!IsPlayerDefeated(p)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// true'是指该玩家失败
		/// </summary>
		/// <returns><c>true</c>, if the player is defeated, <c>false</c> otherwise.</returns>
		/// <param name="p">P.</param>
		protected bool IsPlayerDefeated(Player p)
		{
			if (p == null) {
				return true;
			}
			// A local player in async PvP or mini PvE loses once it has no units, no leader can
			// reinforce and no team is being put in. The opponent loses with no buildings in async
			// PvP, or with no buildings and no units in mini PvE. Sync PvP applies the unit rule
			// to everyone, and other types require all four conditions.
			switch (GameMgr.gameType) {
			case GameType.ASyncPVP:
			case GameType.AsyncPVP_Replay:
				if (p.isLocalPlayer) {
					return p.playerUnits.Count == 0 && !p.CanAnyTeamLeaderReinforce () && !p.isTeamPuttingIn;
				} else {
					return p.playerBuildings.Count == 0;
				}
			case GameType.SyncPVP:
			case GameType.SyncPVP_Replay:
				return p.playerUnits.Count == 0 && !p.CanAnyTeamLeaderReinforce () && !p.isTeamPuttingIn;

			case GameType.PVE_MiniLv:
				if (p.isLocalPlayer) {
					return p.playerUnits.Count == 0 && !p.CanAnyTeamLeaderReinforce () && !p.isTeamPuttingIn;
				}else {
					return p.playerBuildings.Count == 0 && p.playerUnits.Count == 0 ;
				}
			default:
				return p.playerBuildings.Count == 0 &&
				p.playerUnits.Count == 0 &&
				!p.CanAnyTeamLeaderReinforce () &&
				(!p.isTeamPuttingIn);
			}
		}

		protected virtual void CheckGameOver()
		{
			// Nothing is decided in test mode or after the game is already over.
			if (GameMgr.isTestMode || GameMgr.isGameOver) {
				return;
			}
			// The local player is checked first, so if both sides are defeated in the same check
			// it counts as a loss, unless victory points decide.
			if (IsPlayerDefeated(localPlayer)) {
				if (LevelSingleton<VictoryPointManager>.Instance != null) {
					CheckGameIsWin ();
				} else {
					GameMgr.GameOver(false);
				}
			}
			else if(IsPlayerDefeated(opponentPlayers))
			{
				if (LevelSingleton<VictoryPointManager>.Instance != null) {
					CheckGameIsWin ();
				} else {
					GameMgr.GameOver(true);
				}
			}
		}

		/// <summary>
		/// Called only after CheckGameOver has confirmed that VictoryPointManager.Instance is not
		/// null.
		/// </summary>
		void CheckGameIsWin ()
		{
			if(LevelSingleton<VictoryPointManager>.Instance.IsWin ()){
				GameMgr.GameOver(true);
			}else{
				GameMgr.GameOver(false);
			}
		}

		/// <summary>
		/// Raises the game over event.
		/// gameover后，用来显示结算画面，发结算请求等
		/// </summary>
		protected virtual void OnGameOver()
		{
			UniLog.LogWarning("============================== BaseLevelController GameOver ====================");
		}
	}
}
