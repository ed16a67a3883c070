namespace valriren
{
    /// <summary>
    /// Visiting another player's home land from the leaderboard: their base (which
    /// BattleDataContainer reads from the visit parameter) is shown without fog under the visit
    /// HUD, nothing is fought, and the HUD's back button returns home.
    /// </summary>
    public class VisitHomelandeController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            CreateBattleGameObject();
            LevelSingleton<FOWSystem>.Instance.isActive = false;
        }

        public override void OnStart()
        {
            base.OnStart();
            UtilGO.Load("UI/Defense/VisitHomelandHUD");
        }

        /// <summary>
        /// Left empty so no win or loss is ever triggered.
        /// </summary>
        protected override void CheckGameOver()
        {
        }

        #endregion
    }
}
