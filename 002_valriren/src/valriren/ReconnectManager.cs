/*
 * Keeps a logged-in client connected to the game server and turns server errors into alerts.
 * Initialize subscribes handlers to the client's events and starts a 5-second ReConnect poll that
 * resends the stored login token while the link is down. After enough failed ticks, or on any
 * network error, ShowReloginAlert shows an alert whose callback schedules Relogin. While the
 * console is shown, Update hooks BalanceVerify onto outgoing requests so the local balance is
 * checked against the server.
 */
using System.Collections.Generic;

using UnityEngine;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;
using Loginito;
using valriren.GameServer;
using valriren.UI;
using valriren.UI.Framework;

namespace valriren
{
    class ReconnectManager : GlobalSingleton<ReconnectManager>
    {
        /// <summary>
        /// Count of consecutive ReConnect ticks that found the client disconnected while logged in;
        /// any other tick resets it to 0.
        /// </summary>
        int retryTimes;

        protected override void Initialize()
        {
            base.Initialize();

            GameServerAPI.Client.OnGameErrorEvent += OnGameError;
            GameServerAPI.Client.OnNetworkErrorEvent += OnNetworkError;
            GameServerAPI.Client.OnDisconnect += OnDisconnect;
            GameServerAPI.Client.OnConnected += OnConnected;
            GameServerAPI.Client.OnServerSideEvent += HandleServerSideEvent;
            // First check runs 5 s after initialization, then every 5 s; Unity finds the method by
            // name, so renaming ReConnect silently stops the poll.
            InvokeRepeating("ReConnect", 5f, 5f);
        }

        protected override void CleanUp()
        {
            GameServerAPI.Client.OnGameErrorEvent -= OnGameError;
            GameServerAPI.Client.OnNetworkErrorEvent -= OnNetworkError;
            GameServerAPI.Client.OnDisconnect -= OnDisconnect;
            GameServerAPI.Client.OnConnected -= OnConnected;
            GameServerAPI.Client.OnServerSideEvent -= HandleServerSideEvent;
            base.CleanUp();
        }

        public ReconnectManager() 
        {
            NeedSync = false;
        }

        void ReConnect()
        {
            // Retries only when the client is disconnected, the account is logged in, the
            // disconnect code is not 4003 and the login state is Logined; otherwise the counter is
            // cleared.
            if(!GameServerAPI.Client.IsConnected && LoginitoAPI.IsLoggedIn
                && (int)GameMgr.disconnectCode != 4003
                && GameMgr.loginState == LoginState.Logined)
            {
                retryTimes++;

                //重登
                if (retryTimes > 24)
                {
                    ShowReloginAlert();
                    return;
                }

                LoginRequest request = new LoginRequest
                {
                    token = GlobalManager.Instance.UserIdentity.LoginToken,
                };
                GameServerAPI.Client.Login(request);
            }
            else
            {
                retryTimes = 0;
            }
        }

        /// <summary>
        /// Hides the stored alert unless it is null or destroyed, logs out of the game server, then
        /// hands off to GameMgr.Relogin.
        /// </summary>
        void Relogin()
        {
            if (mAlert)
                UI_AlertNetwork.Hide(mAlert);

            GameServerAPI.Client.Logout();
            GameMgr.Relogin();
        }

        void Update()
        {
            // balance_running records whether BalanceVerify is subscribed, so it is added once
            // when the console opens and removed once when it closes, not every frame.
            if(!balance_running && ConsoleMgr.showConsole)
            {
                GameServerAPI.Client.OnRequestEvent += BalanceVerify;
                balance_running = true;
            }
            else if(balance_running && !ConsoleMgr.showConsole)
            {
                GameServerAPI.Client.OnRequestEvent -= BalanceVerify;
                balance_running = false;
            }
        }

        void OnDisconnect(object sender, GameServerDisconnectEventArgs args)
        {            
        }

        void OnConnected()
        {
        }

        void OnGameError(GameServerError error)
        {
            UniLog.LogWarningFormat("GameError: ErrorCode:{0}, ErrorMessage:{1}, Ret:{2}", 
                error.ErrorCode, error.message, (GameCommandErrorCode)error.ret);

            // The tip's title is the error's ret value named as a GameCommandErrorCode, and
            // ShowReloginAlert is passed as its callback.
            UIAlert.ShowTip(((GameCommandErrorCode)error.ret).ToString(),
                string.Format("ErrorCode:{0}\nErrorMessage:{1}", error.ErrorCode, error.message), ShowReloginAlert, AlertStyle.Normal);
        }

        void OnNetworkError(GameServerError error)
        {
            UniLog.LogWarning("NetworkError: ErrorCode:" + error.ErrorCode + " ErrorMessage:" + error.message);

            ShowReloginAlert();
        }

        /// <summary>
        /// Request names for which BalanceVerify skips the server check and only logs a warning;
        /// matching is exact and case-sensitive.
        /// </summary>
        List<string> mIgnorBalance = new List<string>() 
        {
            "Invasion.AttackOpponent",
            "Invasion.AttackPlayerFinished",
            "Invasion.AttackNpcFinished",
            "Invasion.GetPossibleInvasions",
            "Invasion.GetLeaderboard",
            "Level.NormalLevelStart",
            "Level.NormalLevelFinished",
            "Level.ResetLevels",
            "Player.ChangeName",
            "Player.SaveSetting",
            "Player.ResetData",
            "09-25.AddReplay",
            "09-25.ListReplays",
            "09-25.MarkReplay",
            "Message.ReadBattleMessage",
            "cheat",
            "balance-check",
            "sync-time",
            "MoveBuildingRequest",
            "land-collect-resource"
        };

        void BalanceVerify(string msg)
        {
            if(mIgnorBalance.Contains(msg))
            {
                UniLog.LogWarningFormat("BalanceVerify ignored : {0}", msg);
                return;
            }

            BalanceRequest request = new BalanceRequest()
            {
                balance = GameMgr.Data.GetBalance()
            };
            // Sends the current local balance; a result that is null or "0" passes, any other
            // result is shown alongside the request name.
            GameServerAPI.Client.Game<BalanceResponse>(request, (BalanceResponse response) =>
            {
                if (response.result != null && response.result != "0")
                {
                    UIAlert.ShowTip("Balance Verifiaction Failed", msg + "\n" + response.result, AlertStyle.Normal);
                }

            });
        }

        UI_AlertNetwork mAlert;

        /// <summary>
        /// The callback stores the alert in mAlert so Relogin can hide it, then schedules Relogin
        /// by name three seconds later.
        /// </summary>
        void ShowReloginAlert()
        {
            UI_AlertNetwork.Show(UtilLocalization.GetDisplayName("Relogin"), UtilLocalization.GetDisplayDesc("Relogin"),
            (UI_AlertNetwork alert) =>
            {
                mAlert = alert;

                Invoke("Relogin", 3f);
            }, false);
        }

        bool balance_running;

        void HandleServerSideEvent(object sender, GameServerSideEventArgs e)
        {
            // Type 0 events are dropped; others are parsed as a JSON DebugMessage whose loginfo is
            // shown in a closable tip that shrinks to fit.
            if(e.Type == 0)
            {
                return;
            }
		        
            var msg = EasyJson.ToObject<DebugMessage>(e.Data).loginfo;
            UniLog.LogWarningFormat("HandleServerSideEvent:{0}", msg);

            var alert = UIAlert.ShowTip("HandleServerSideEvent", msg, AlertStyle.Normal);

            alert.enableCancel = false;
            alert.enableClose = true;
            alert.messageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
        }
    }
}
