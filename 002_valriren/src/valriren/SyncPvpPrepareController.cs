namespace valriren
{
    /// <summary>
    /// The sync PvP menu scene: no battle runs there, so only the engine is reset; the rooms,
    /// army setup and start of the match are run by UI_SyncPVPMaster.
    /// </summary>
    public class SyncPvpPrepareController : AbstractLevelController
    {
        protected override void Init_PreApplyData()
        {
            PvpEngine.ResetPvpEngine();
            PvpSyncBehaviour.ResetMono();
        }

        protected override void Init_ApplyData()
        {
        }

        protected override void Init_PostApplyData()
        {
            GameMgr.gameState = GameState.MainMenu;
        }

        public override void OnLevelLoaded()
        {
        }

        public override void OnStart()
        {
        }

        public override void OnLevelUpdate()
        {
        }

        public override void OnLevelQuit()
        {
        }
    }
}
