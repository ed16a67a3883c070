using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Story level: the level's missions run the battle, and the end saves the level with one star
    /// for the main mission and one for each branch mission done, then shows the summary.
    /// </summary>
    public class PveBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            CreateBattleGameObject();
            LevelSingleton<MissionController>.CreateInstance();
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            // The PvE overload also lets a TeamLeaderInit in the scene set up the local side.
            PlayerManager.localPlayer.LoadPlayerConfig(GameMgr.CurSysPara as PveBattlePara);
        }

        public override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            InitTeamPutIn();
        }

        public override void OnStart()
        {
            base.OnStart();
            LoadBattleUI();
        }

        protected override void OnGameOver()
        {
            base.OnGameOver();
            bool win = GameMgr.isWin;
            MissionController.SaveMission(MissionType.MM, win);
            // A scene opened directly for testing has no level of the world map to save.
            if (GameMgr.isTestMode)
            {
                LevelManager.Instance.LevelComplete(win);
                return;
            }
            LevelManager.Instance.LevelSave(GameMgr.Data.levelData.LevelId, GetStars(win), () =>
            {
                LevelManager.Instance.LevelComplete(win);
            });
        }

        #endregion

        private static UserLevels.LevelStar GetStars(bool win)
        {
            if (!win)
            {
                return UserLevels.LevelStar.None;
            }
            int stars = 1;
            if (MissionController.CheckMission(MissionType.BM1))
            {
                stars++;
            }
            if (MissionController.CheckMission(MissionType.BM2))
            {
                stars++;
            }
            return (UserLevels.LevelStar)stars;
        }
    }
}
