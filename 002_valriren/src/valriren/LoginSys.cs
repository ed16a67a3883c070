/*
 * Drives login. Enter makes sure the main menu scene is loaded. When GlobalData.UpdateResource is
 * set, the load callback hands off to the update system; otherwise it subscribes OnLoginCallback
 * and starts GameMgr.Login. Exit grants the default units, leaders and skills and removes the
 * subscription, but only on the non-update path, matching where the subscription was added.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren{
    public class LoginSysPara : SubSysPara
    {
        public LoginSysPara()
            : base(SubSysType.Login)
        {
            ;
        }
    }
    public class LoginSys : SubSys
    {
        public LoginSys(ISubSysMgr callBack)
            : base(SubSysType.Login, callBack)
        {
        }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);
            // When the main menu is already open, the callback runs immediately instead of
            // reloading the scene.
            if (Application.loadedLevelName != SiegeConfig.MainMenuScene)
            {
                m_subSysMgr.GetLoadLevelMgr().LoadLevel(SiegeConfig.MainMenuScene, true, OnLevelWasLoaded);
            }
            else
            {
                OnLevelWasLoaded();
            }
        }

        private void OnLevelWasLoaded()
        {

            UniLog.Log(m_subSysType.ToString() + " OnLevelLoaded");
            if (GlobalData.UpdateResource)
            {
                UI_MainMenu.Instance.SetState(UI_MainMenu.State.NEW_UPDATE);
                GameMgr.SwitchSys(new UpdateSysPara());
            }
            else
            {
                // Subscribed before Login is called, so no state change raised by that call is
                // missed.
                GameMgr.LoginStateChangeCallback += OnLoginCallback;
                UI_MainMenu.Instance.SetState(UI_MainMenu.State.LOGINING);
                GameMgr.Login();
            }
        }


        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
        }

        protected void OnLoginCallback(LoginState state, string msg)
        {
            switch (state)
            {
                case LoginState.Logined:
                    UniLog.Log("Login Ok!");
                    break;
                case LoginState.Logining:
                    break;
                case LoginState.LoginFailed:
                    break;
            }
            // Time is synced after every state, including Logining and LoginFailed, not only after
            // success.
            UtilTime.SyncTime();	
        }

        /// <summary>
        /// Marks each default unit, leader and skill from UnlockManager as active in GameMgr.Data;
        /// called from Exit after base.Exit.
        /// </summary>
        private void UnlockDefaultContent()
        {
            List<UnitIDEnum> units = UnlockManager.GetDefaultUnits();
            List<TeamLeaderID> leaders = UnlockManager.GetDefaultLeaders();
            List<SkillIDEnum> skills = UnlockManager.GetDefaultSkills();

            for (int i = 0; i < units.Count; i++)
            {
                GameMgr.Data.unitData.SetUnitActive(units[i], true);
            }

            for (int i = 0; i < leaders.Count; i++)
            {
                GameMgr.Data.leaderData.SetLeaderActive(leaders[i], true);
            }

            for (int i = 0; i < skills.Count; i++)
            {
                GameMgr.Data.playerSkillData.SetSkillActive(skills[i], true);
            }
        }

        public override void Exit()
        {
            base.Exit();
            // Checks the same flag OnLevelWasLoaded read, so this -= pairs with the += made there;
            // on the update path nothing was subscribed and nothing is unlocked.
            if (!GlobalData.UpdateResource)
            {
                UnlockDefaultContent();
                GameMgr.LoginStateChangeCallback -= OnLoginCallback;
            }
        }
    }
}
