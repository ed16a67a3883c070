namespace valriren
{
    /// <summary>
    /// Test ground: units and skills are placed through SandBoxController, and the battle never
    /// ends by itself; the player leaves it through SandBoxController.QuitSandBox.
    /// </summary>
    public class SandboxLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            CreateBattleGameObject();
            LevelSingleton<SandBoxController>.CreateInstance();
        }

        public override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            InitTeamPutIn();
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
