/*
 * Draws an in-game GM cheat console with Unity's immediate-mode GUI and runs the text commands it
 * collects. OnGUI is a state machine keyed on the private menu index: a collapsed title button, a
 * grid of configured commands, a text input, a confirm dialog, an alert and a log window. Picking
 * or typing a command builds a comma-separated string that ExecuteCommand lowercases, splits and
 * dispatches. Commands edit local game data, flip static flags, or send cheat and reset requests
 * to the game server, whose callbacks raise an alert later. The menu setter links the console to
 * player input: any non-zero menu disables touch and UI interaction until the console is back at
 * the collapsed state.
 */
namespace valriren
{
    using valriren.Guide;
    using valriren.GameServer;
    using valriren.GameServer.Models;
    using NodeCanvas.BehaviourTrees;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ZenneRex;
    using ZenneRex.EasyJson;
    using ZenneRex.GameServerSDK;
    using UnityEngine;

    public class ConsoleMgr
    {
        /// <summary>
        /// Master switch read at the top of OnGUI; while false nothing is drawn and the menu state
        /// is left as it was.
        /// </summary>
        public static bool showConsole;

        /// <summary>
        /// Multiplier for the collapsed title button only; other panels size themselves from Screen
        /// dimensions.
        /// </summary>
        private float drawScale = 1f;
        private const string MESSAGE_OPERATION_SUCCESS = "操作成功！";
        private const string MESSAGE_OPERATION_SUCCESS_RESTART = "操作成功，请重新启动游戏！";
        private const string MESSAGE_OPERATION_FAIL_INPUT_ERROR = "输入参数错误";

        /// <summary>
        /// Pending command line: a GMCommandData ID, later extended to "ID,input" by the input
        /// panel before confirmation.
        /// </summary>
        private string command;
        private string input;
        /// <summary>
        /// Text shown by the alert panel (menu 4); set together with the menu switch in ShowAlert.
        /// </summary>
        private string alertMessage = string.Empty;

        private Vector2 scrollPosition = new Vector2(0, 0);

        private GUIStyle fontStyle = null;
        private GUIStyle fontStyleNoBg = null;

        /// <summary>
        /// Panel index: 0 collapsed title, 1 command grid, 2 text input, 3 confirm, 4 alert, 5 log
        /// window.
        /// </summary>
        private int mMenuIndex = 0;

        /// <summary>
        /// Setting a non-zero value always disables player input. Setting 0 re-enables it only if
        /// the index was already 0, so leaving a panel keeps input off for that frame; the next
        /// OnGUI pass reassigns 0 in case 0 and turns it back on.
        /// </summary>
        private int menu
        {
            get
            {
                return mMenuIndex;
            }
            set
            {
                if(value == 0)
                {
                    if(mMenuIndex == 0)
                    {
                        SetPlayerUIEnabled(true);
                    }
                }
                else
                {
                    SetPlayerUIEnabled(false);
                }

                mMenuIndex = value;
            }
        }

        private bool mPlayerUIEnabled = true;
        /// <summary>
        /// Keeps player touch and UI interaction in step with the console; the cached flag makes
        /// repeated calls with the same value cost nothing, which matters because OnGUI calls this
        /// every frame while collapsed.
        /// </summary>
        private void SetPlayerUIEnabled(bool value)
        {
            if(mPlayerUIEnabled == value)
            {
                return;
            }

            mPlayerUIEnabled = value;

            // The touch delegate may not exist in every scene, so only the UtilUI flag is set
            // unconditionally.
            if(UI_EasyTouchDelegate.Instance)
            {
                UI_EasyTouchDelegate.Instance.TouchEnabled = value;
            }

            UtilUI.userInteractionEnabled = value;
        }

        /// <summary>
        /// Chooses which ErrorCatch list the log window shows; it is a field, so the choice
        /// persists between openings.
        /// </summary>
        private ConsoleMgr.LogMode logMode = LogMode.Error;

        /// <summary>
        /// Builds both styles lazily on first use. It reads GUI.skin, which Unity only allows
        /// inside OnGUI, so it is called from there rather than from a constructor.
        /// </summary>
        private void InitGuiStyle()
        {
            if(fontStyle == null)
            {
                fontStyle = new GUIStyle();
                fontStyle.alignment = TextAnchor.MiddleCenter;
                fontStyle.normal.textColor = Color.white;
                fontStyle.fontSize = UtilUI.IsPhoneScreen ? 18 : 20;
                fontStyle.wordWrap = true;

                // Copies the default button's background and nine-slice settings so grid cells
                // look like normal buttons while keeping centered, word-wrapped text for long
                // descriptions.
                var defaultButtonStyle = GUI.skin.GetStyle("button");
                if(defaultButtonStyle != null)
                {
                    fontStyle.normal.background = defaultButtonStyle.normal.background;
                    fontStyle.border = defaultButtonStyle.border;
                    fontStyle.margin = defaultButtonStyle.margin;
                    fontStyle.padding = defaultButtonStyle.padding;
                }
            }

            if(fontStyleNoBg == null)
            {
                // Background-free variant used for the confirm and alert labels drawn on top of a
                // GUI.Box.
                fontStyleNoBg = new GUIStyle();
                fontStyleNoBg.alignment = TextAnchor.MiddleCenter;
                fontStyleNoBg.normal.textColor = Color.white;
                fontStyleNoBg.fontSize = UtilUI.IsPhoneScreen ? 18 : 20;
            }
        }

        /// <summary>
        /// Must be called from a MonoBehaviour's OnGUI each frame; button clicks are returned by
        /// GUI.Button in the same frame they are drawn, so each case both draws and handles input.
        /// </summary>
        public void OnGUI()
        {
            if (showConsole)
            {
                InitGuiStyle();
                switch (menu)
                {
                    case 0:
                        // Reassigning 0 here is what re-enables player input one frame after
                        // returning from another panel, because the setter only restores it when
                        // the index was already 0.
                        menu = 0;
                        // The "(!)" marker in the title appears only when the ErrorCatch singleton
                        // exists and reports logged errors.
                        bool hasError = LevelSingleton<ErrorCatch>.Instance != null &&  LevelSingleton<ErrorCatch>.Instance.hasErrorLog;
                        string titleText;
                        if(hasError)
                        {
                            titleText = "GM控制台(!)";
                        }
                        else
                        {
                            titleText = "GM控制台";
                        }
                        // With drawScale 1 on a 1280-wide screen the button starts at 640 - 45 =
                        // 595 and is 100 wide.
                        if (GUI.Button(new Rect(Screen.width / 2 - 90 * drawScale / 2, 0, 100 * drawScale, 50 * drawScale), titleText))
                        {
                            menu = 1;
                        }
                        break;
                    case 1:
                        // Fixed 8×8 layout: 64 cells, the last of which is reserved for the close
                        // button.
                        const int GRID_COLUMNS = 8;
                        const int GRID_ROWS = 8;

                        // Integer arithmetic before the float conversion: a 1001-pixel width gives
                        // 4004 / 5 = 800, not 800.8.
                        float mw = Screen.width * 4 / 5;
                        float mh = Screen.height * 2 / 3;
                        float mx = Screen.width / 2 - mw / 2;
                        float my = Screen.height / 2 - mh / 2;
                        GUI.Box(new Rect(mx, my, mw, mh), string.Empty);

                        float mbw = mw / GRID_COLUMNS;
                        float mbh = mh / GRID_ROWS;

                        int index = 0;
                        // Commands fill cells left to right, row by row; index 10 lands in column
                        // 10 % 8 = 2, row 10 / 8 = 1.
                        foreach (GMCommandData configData in GMCommandData.GetAll().Values)
                        {
                            if (GUI.Button(new Rect(mx + index % GRID_COLUMNS * mbw, my + index / GRID_COLUMNS * mbh, mbw, mbh), configData.Description, fontStyle))
                            {
                                command = configData.ID;

                                // Set-type commands go straight to confirmation with the bare ID;
                                // Input-type ones first collect a parameter. Any other type only
                                // records the ID and stays on the grid.
                                if (configData.Type == GMCommandData.CommandType.Set)
                                {
                                    menu = 3;
                                }
                                else if (configData.Type == GMCommandData.CommandType.Input)
                                {
                                    menu = 2;
                                    // Clears text left from an earlier input so the field starts
                                    // empty.
                                    input = string.Empty;
                                }
                            }
                            ++index;
                        }

                        // Cell 63 is column 7, row 7: the bottom-right corner of the grid.
                        index = GRID_COLUMNS * GRID_ROWS - 1;
                        if (GUI.Button(new Rect(mx + index % GRID_COLUMNS * mbw, my + index / GRID_COLUMNS * mbh, mbw, mbh), "关闭"))
                        {
                            menu = 0;
                        }
                        break;
                    case 2:
                        float w = 200;
                        float h = 50;

                        // The text field is limited to 200 characters.
                        input = GUI.TextField(new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h), input, 200);

                        if(GUI.Button(new Rect(Screen.width / 2 - w / 2+ w + 20, Screen.height / 2 - 40, 120, 80), "确定"))
                        {
                            // With no pending command the typed text is run as a complete command
                            // line, e.g. "gold,500", without a confirm step.
                            if (string.IsNullOrEmpty(command))
                            {
                                ExecuteCommand(input);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(input))
                                {
                                    // Appends the parameter with a comma so ExecuteCommand's split
                                    // puts it in array[1], e.g. "gold" + "500" becomes "gold,500".
                                    command = command + "," + input;
                                    menu = 3;
                                }
                                else
                                {
                                    // An empty parameter abandons the command and collapses the
                                    // console.
                                    menu = 0;
                                }
                            }
                        }
                        break;
                    case 3:
                        // Confirm panel is one third of the screen wide and one quarter high,
                        // centered; on a 1200×800 screen it is 400×200 at (400, 300).
                        float tx = Screen.width * 1 / 3;
                        float ty = Screen.height * 1 / 4;
                        float tpx = Screen.width / 2 - tx / 2;
                        float tpy = Screen.height / 2 - ty / 2;
                        GUI.Box(new Rect(tpx, tpy, tx, ty), string.Empty);

                        float tmx = tx * 0.8f;
                        float tmy = ty * 0.8f;
                        float tmpx = Screen.width / 2 - tmx / 2;
                        float tmpy = Screen.height / 2 - tmy / 2;
                        GUI.Label(new Rect(tmpx, tmpy, tmx, tmy - 50), "确定执行 " + command + " 吗?", fontStyleNoBg);

                        // Buttons are a quarter of the panel each; with tx = 400 they are 100
                        // wide, cancel at x = 450 and confirm at x = 650, both just below screen
                        // center.
                        float btw = tx / 4;
                        float bth = ty / 4;

                        if (GUI.Button(new Rect(tpx + btw - btw / 2, Screen.height / 2 + bth / 2, btw, bth), "取消"))
                        {
                            menu = 0;
                        }

                        if (GUI.Button(new Rect(tpx + btw * 2 + btw / 2, Screen.height / 2 + bth / 2, btw, bth), "确定"))
                        {
                            // The menu is reset before running the command so that any ShowAlert
                            // the command triggers (menu 4) is the last write and wins.
                            menu = 0;
                            ExecuteCommand(command);
                        }
                        break;
                    case 4:
                        // Same centered geometry as the confirm panel; the label is lifted 30
                        // pixels to leave room for the single OK button.
                        float alertWidth = Screen.width * 1 / 3;
                        float alertHeight = Screen.height * 1 / 4;
                        float alertPosX = Screen.width / 2 - alertWidth / 2;
                        float alertPosY = Screen.height / 2 - alertHeight / 2;
                        GUI.Box(new Rect(alertPosX, alertPosY, alertWidth, alertHeight), string.Empty);

                        float alertMessageWidth = alertWidth * 0.8f;
                        float alertMessageHeight = alertHeight * 0.8f;
                        float alertMessagePosX = Screen.width / 2 - alertMessageWidth / 2;
                        float alertMessagePosY = Screen.height / 2 - alertMessageHeight / 2;
                        GUI.Label(new Rect(alertMessagePosX, alertMessagePosY - 30, alertMessageWidth, alertMessageHeight), alertMessage, fontStyleNoBg);

                        
                        float aletButtonWidth = alertWidth / 4;
                        float alertButtonHeight = alertHeight / 4;

                        if (GUI.Button(new Rect(alertPosX + alertWidth / 2 - aletButtonWidth / 2, Screen.height / 2 + alertButtonHeight / 2, aletButtonWidth, alertButtonHeight), "确定"))
                        {
                            menu = 0;
                        }
                        break;
                    case 5:
                        // The window rectangle is rebuilt every frame at 10% / 20% offsets, so its
                        // position is fixed; UnityLogWindow draws its contents.
                        float aw = Screen.width * 0.8f;
                        float ah = Screen.height * 0.6f;
                        Rect window = new Rect(Screen.width * 0.1f, Screen.height*0.2f, aw, ah);
                        window = GUILayout.Window(0, window, UnityLogWindow, "UnityLog");
                        break;
                }
            }
        }

        /// <summary>
        /// Window callback for GUILayout.Window: a toolbar row (close, clear, mode buttons)
        /// followed by a scroll view of the chosen ErrorCatch list.
        /// </summary>
        private void UnityLogWindow(int windowID)
        {
            // Larger text on high-density tablets: 22 points when IsRetinaPad holds, otherwise 16.
            SetLogWindowSkin(IsRetinaPad() ? 22 : 16);

            // Recomputes the same size OnGUI gave the window so the scroll view fills it.
            float windowWidth = Screen.width * 0.8f;
            float windowHeight = Screen.height * 0.6f;

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("关闭"))
            {
                menu = 0;
            }
            GUILayout.Space(20);
            // The click is evaluated first, then the singleton check; Clear does nothing when no
            // ErrorCatch exists.
            if (GUILayout.Button("Clear") && LevelSingleton<ErrorCatch>.Instance)
            {
                LevelSingleton<ErrorCatch>.Instance.ClearLog();
            }
            GUILayout.Space(60);
            if (GUILayout.Button("Error"))
            {
                logMode = LogMode.Error;
            }
            if (GUILayout.Button("Warning"))
            {
                logMode = LogMode.Warning;
            }
            if (GUILayout.Button("Normal"))
            {
                logMode = LogMode.Normal;
            }
            GUILayout.EndHorizontal();
            if (LevelSingleton<ErrorCatch>.Instance != null)
            {
                // Height leaves 80 pixels of the window for the title bar and toolbar row.
                this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[]
                {
                    GUILayout.Width(windowWidth),
                    GUILayout.Height(windowHeight - 80)
                });
                switch (this.logMode)
                {
                    case LogMode.Error:
                    {
                        foreach (string current in LevelSingleton<ErrorCatch>.Instance.errorLog)
                        {
                            GUILayout.Label(current, new GUILayoutOption[0]);
                        }
                        break;
                    }
                    case LogMode.Warning:
                    {
                        foreach (string current2 in LevelSingleton<ErrorCatch>.Instance.warningLog)
                        {
                            GUILayout.Label(current2, new GUILayoutOption[0]);
                        }
                        break;
                    }
                    case LogMode.Normal:
                    {
                        foreach (string current3 in LevelSingleton<ErrorCatch>.Instance.normalLog)
                        {
                            GUILayout.Label(current3, new GUILayoutOption[0]);
                        }
                        break;
                    }
                }
                GUILayout.EndScrollView();
            }
            else
            {
                GUILayout.Label("No Log", new GUILayoutOption[0]);
            }
        }

        /// <summary>
        /// True only for devices that look tablet-sized and are dense: model name containing "pad"
        /// or either side at least 6 inches, and dpi at least 196. A 2048×1536 screen at 264 dpi is
        /// about 7.76 × 5.82 inches, so it passes.
        /// </summary>
        private bool IsRetinaPad()
        {
            string deviceModel = SystemInfo.deviceModel.ToLower();
            float screenWidthInInches = Screen.width / Screen.dpi;
            float screenHeightInInches = Screen.height / Screen.dpi;
            
            // small ipads have screen dimensions of 7 and 9.7 inches, but all larger dimensions
            if (deviceModel.Contains("pad") || screenWidthInInches >= 6 || screenHeightInInches >= 6)
            {
                // very small but older ipad minis had dpi around 132. iPhones 5 have dpi's of 326
                if (Screen.dpi >= 196)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes the font size into the shared GUI.skin styles, so any later drawing that uses the
        /// default label or button style in the same skin gets this size as well.
        /// </summary>
        private void SetLogWindowSkin(int fontSize)
        {
            GUIStyle labelStyle = GUI.skin.GetStyle("label");
            if (labelStyle != null)
            {
                labelStyle.fontSize = fontSize;
            }

            GUIStyle buttonStyle = GUI.skin.GetStyle("button");
            if (buttonStyle != null)
            {
                buttonStyle.fontSize = fontSize;
            }
        }
        #region CHEAT
        /// <summary>
        /// 显示提示消息
        /// </summary>
        /// <param name="msg"></param>
        private void ShowAlert(string msg)
        {
            // Alerts replace whatever panel is shown; server callbacks calling this open the alert
            // whenever the reply arrives.
            menu = 4; // 切换到提示消息的界面
            alertMessage = msg;
        }

        /// <summary>
        /// 作弊器添加资源
        /// </summary>
        /// <param name="res"></param>
        /// <param name="amount"></param>
        private void AddResouce(ResourceType res, int amount)
        {
            // Sends an "addResources" cheat whose single parameter is a list with one slot per
            // resource type, the amount at the chosen type's index and zeros elsewhere; with four
            // types and an index of 2, amount 500 gives [0, 0, 500, 0].
            CheatRequest request = new CheatRequest();
            request.command = "addResources";
            request.parameters = new List<object>();
            List<int> addResos = new List<int>();
            request.parameters.Add(addResos);
            for (int i = 0; i < (int)SiegeConfig.ResourceTypeNumber; ++i)
            {
                addResos.Add(i == (int)res ? amount : 0);
            }

            // The local asset is updated only after the server answers with ret 0, so client and
            // server stay in step; a failure is only logged and no alert is shown.
            GameServerAPI.Client.Game<CheatResponse>(request, response =>
            {
                if (response.ret == 0)
                {
                    GameMgr.Data.userAsset.AddResource(res, amount);
                    ShowAlert(MESSAGE_OPERATION_SUCCESS);
                }
                else
                {
                    UniLog.Log("Add Resouce Failed: resouce type:" + res.ToString() + " amount:" + amount);
                }
            }, null); 
        }

        /// <summary>
        /// 解析作弊指令
        /// </summary>
        /// <param name="msg"></param>
        private void ExecuteCommand(string msg)
        {
            // Parses a comma-separated line: everything is lowercased and all spaces removed, so
            // "Gold, 500" becomes "gold,500" and splits to ["gold", "500"]. array[0] selects the
            // command and later elements are its arguments. An empty or null line does nothing.
            if (!string.IsNullOrEmpty(msg))
            {
                msg = msg.ToLower();
                msg = msg.Replace(" ", string.Empty);

                string[] array = msg.Split(new char[] {
				    ','
			    });
                string commandName = array[0]; ; // 指令的名称

                switch (commandName)
                {
                    case "help":
                        break;
                    case "close":
                        // OnGUI stops running once showConsole is false, so the menu setter cannot
                        // restore input; it is re-enabled directly here.
                        ConsoleMgr.showConsole = false;
                        SetPlayerUIEnabled(true);
                        break;
                    case "mapall":
                        // 开启所有副本任务位置
                        if (GameMgr.Data.userLevels != null)
                        {
                            // Only levels of type 0, 1 or 3 are saved at three stars; nothing
                            // happens unless level data is loaded.
                            foreach (MapLevelData mapLevelData in MapLevelData.GetAll().Values)
                            {
                                if (mapLevelData.Type <= 1 || mapLevelData.Type == 3)
                                {
                                    LevelManager.Instance.LevelSave(mapLevelData.ID, UserLevels.LevelStar.Star3, null);
                                }
                            }
                            GuideController.Instance.FinishAllGuides(); // 完成所有引导
                            ShowAlert(MESSAGE_OPERATION_SUCCESS_RESTART); // 提示重启游戏
                        }
                        break;
                    case "mapskip":
                        // 跳过主线副本
                        if (GameMgr.Data.userLevels != null)
                        {
                            foreach (MapLevelData mapLevelData in MapLevelData.GetAll().Values)
                            {
                                // Narrower than "mapall": only type 0 levels are completed, and no
                                // restart is requested.
                                if (mapLevelData.Type == 0)
                                {
                                    LevelManager.Instance.LevelSave(mapLevelData.ID, UserLevels.LevelStar.Star3, null);
                                }
                            }
                            GuideController.Instance.FinishAllGuides(); // 完成所有引导
                            ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        }
                        break;
                    case "mapreset":
                        // 重置副本数据
                        if (GameMgr.Data.userLevels != null)
                        {
                            GameMgr.Data.userLevels.Reset();
                            ShowAlert(MESSAGE_OPERATION_SUCCESS_RESTART);
                        }
                        break;
                    case "gold":
                        if(PlayerManager.localPlayer)
                        {
                            // Parsed as a float, unlike the integer commands below; a zero amount
                            // is skipped with no alert.
                            float addGold = UtilConvert.ToFloat(array[1]);
                            if(addGold != 0)
                            {
                                PlayerManager.localPlayer.AddGold(addGold);
                                ShowAlert(MESSAGE_OPERATION_SUCCESS);
                            }
                        }
                        break;
                    case "mp":
                        // 增加mp
                        if (PlayerManager.localPlayer)
                        {
                            int addMp = UtilConvert.ToInt(array[1]);
                            if(addMp != 0)
                            {
                                PlayerManager.localPlayer.AddEnergy(addMp);
                                ShowAlert(MESSAGE_OPERATION_SUCCESS);
                            }
                        }
                        break;
                    case "ap":
                        // 增加ap
                        if (PlayerManager.localPlayer)
                        {
                            // Goes through AddEnergy, the same call used by "mp".
                            int addAp = UtilConvert.ToInt(array[1]);
                            if(addAp != 0)
                            {
                                PlayerManager.localPlayer.AddEnergy(addAp);
                                ShowAlert(MESSAGE_OPERATION_SUCCESS);
                            }
                        }
                        break;
                    case "diamond":
                        // 增加钻石
                        int addDiamond = UtilConvert.ToInt(array[1]);
                        if (addDiamond != 0)
                        {
                            GameMgr.Data.userAsset.AddDiamondByCheat(addDiamond);
                            ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        }
                        break;
                    case "crystal":
                        // Shared by the four resource commands; each skips a zero amount and
                        // leaves the server round trip and alert to AddResouce.
                        int addRes;
                        addRes = UtilConvert.ToInt(array[1]);
                        if(addRes != 0)
                        {
                            AddResouce(ResourceType.Crystal, addRes);
                        }
                        break;
                    case "titanium":
                        addRes = UtilConvert.ToInt(array[1]);
                        if (addRes != 0)
                        {
                            AddResouce(ResourceType.Titanium, addRes);
                        }
                        break;
                    case "iron":
                        addRes = UtilConvert.ToInt(array[1]);
                        if (addRes != 0)
                        {
                            AddResouce(ResourceType.Iron, addRes);
                        }
                        break;
                    case "uranium":
                        addRes = UtilConvert.ToInt(array[1]);
                        if (addRes != 0)
                        {
                            AddResouce(ResourceType.Uranium, addRes);
                        }
                        break;
                    case "fogon":
                        // 开启迷雾
                        FOWEffect openFogEffect = UnityEngine.Object.FindObjectOfType<FOWEffect>();
                        // Only acts when a FOWEffect exists in the loaded scene; otherwise the
                        // command is silent.
                        if (openFogEffect != null)
                        {
                            // 和 ui 做一个挂钩
                            FOWSystem.IsFogOff = true;

                            openFogEffect.enabled = true;

                            ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        }
                        break;
                    case "fogoff":
                        // 关闭迷雾
                        FOWEffect closeFogEffect = UnityEngine.Object.FindObjectOfType<FOWEffect>();
                        if (closeFogEffect != null)
                        {
                            // 和 ui 做一个挂钩
                            FOWSystem.IsFogOff = false;

                            closeFogEffect.enabled = false;

                            ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        }
                        break;
                    case "tap":
                        // Flips a static UI flag; the alert is shown whichever way it ends up.
                        UI_Mode.TapForceMove = !UI_Mode.TapForceMove;
                        ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        break;
                    case "clearnpc":
                        // 清楚所有敌人
                        foreach (var info in LevelManager.Instance.area_dic.Values)
                        {
                            for (int i = 0; i < info.small.Count; ++i)
                            {
                                int invaderType = EarthController.InvaderType(info.small[i]);
                                if (invaderType == 1 || invaderType == 2)//category 1:乱入, 2:npc 
                                {
                                    LevelManager.Instance.LevelSave(info.small[i], UserLevels.LevelStar.Star1, null);
                                }
                            }
                        }
                        break;
                    case "clearlands":
                        // 清空付费地块
                        foreach (var info in LevelManager.Instance.area_dic.Values)
                        {
                            // Same walk as "clearnpc" but also includes category 3.
                            for (int i = 0; i < info.small.Count; ++i)
                            {
                                int invaderType = EarthController.InvaderType(info.small[i]);
                                if (invaderType == 1 || invaderType == 2 || invaderType == 3)//category 1:乱入, 2:npc, 3:地块 
                                {
                                    LevelManager.Instance.LevelSave(info.small[i], UserLevels.LevelStar.Star1, null);
                                }
                            }
                        }
                        break;
                    case "clearplayers":
                        // 清空其它玩家
                        foreach (var info in LevelManager.Instance.area_dic.Values)
                        {
                            for (int i = 0; i < info.small.Count; ++i)
                            {
                                int invaderType = EarthController.InvaderType(info.small[i]);
                                // Selects only category 3 points.
                                if (invaderType == 3)//category 1:乱入, 2:npc, 3:地块 
                                {
                                    LevelManager.Instance.LevelSave(info.small[i], UserLevels.LevelStar.Star1, null);
                                }
                            }
                        }
                        break;
                    case "unitylog":
                        //开启、关闭Unity日志控制台
                        menu = 5;
                        break;
                    case "playerreset":
                        // 请求服务端重置
                        ResetDataRequest resetDataRequet = new ResetDataRequest();
                        // The server reset is asynchronous: local prefs and guide records below
                        // are cleared immediately, and the restart alert appears only when the
                        // reply comes back.
                        GameServerAPI.Client.Game<ResetDataResponse>(resetDataRequet, (response) =>
                        {
                            ShowAlert(MESSAGE_OPERATION_SUCCESS_RESTART);
                        }, null);

                        // 本地记录清空
                        SiegePrefs.Clear();

                        // 引导记录清空
                        GuideController.Instance.ResetAllGuides();
                        break;
                    case "token":
                        // 获取token
                        UniLog.Log("token:" + GlobalManager.Instance.UserIdentity.LoginToken);
                        // The token goes to the log, not to the alert text.
                        ShowAlert(MESSAGE_OPERATION_SUCCESS);
                        break;
                    case "activerescrystal":
                        // 激活晶体
                        GameMgr.Data.userAsset.ActiveRes(ResourceType.Crystal, false);
                        break;
                    case "activerestitanium":
                        // 激活钛
                        GameMgr.Data.userAsset.ActiveRes(ResourceType.Titanium, false);
                        break;
                    case "activeresiron":
                        // 激活铁
                        GameMgr.Data.userAsset.ActiveRes(ResourceType.Iron, false);
                        break;
                    case "activeresuranium":
                        // 激活钚
                        GameMgr.Data.userAsset.ActiveRes(ResourceType.Uranium, false);
                        break;
                    case "debuginfo":
                        // debug info的开关
                        if(LevelSingleton<DebugInfo>.Instance)
                        {
                            // Toggles only when the DebugInfo singleton exists.
                            LevelSingleton<DebugInfo>.Instance.enableDebugInfo = !LevelSingleton<DebugInfo>.Instance.enableDebugInfo;
                        }
                        break;
                    case "armyall":
                        //开启所有兵种
                        foreach(UnitIDEnum item in Enum.GetValues(typeof(UnitIDEnum)))
                        {
                            int itemId = (int)item;
                            // Only enum values from 200 to 299 inclusive are activated.
                            if(itemId >= 200 && itemId < 300)
                            {
                                GameMgr.Data.unitData.SetUnitActive(item, true);
                            }
                        }
                        break;
                    case "gamepause":
                        // 开始或者暂停游戏
                        PvpEngine.Paused = !PvpEngine.Paused;
                        break;
                    case "syncpause":
                        // Outside a channel the command does nothing; inside, it flips command
                        // sync between started and stopped.
                        if(TNManager.isInChannel)
                        {
                            if(TNManager.client.IsSyncStarted)
                            {
                                TNManager.client.SyncCommandsStop();
                            }
                            else
                            {
                                TNManager.client.SyncCommandsStart();
                            }
                        }
                        break;
                    case "add_diamond":
                        var diamondAmount = UtilConvert.ToInt(array[1]);
                        // Unlike "diamond", a zero amount is not filtered and no alert is shown.
                        GameMgr.Data.userAsset.AddDiamondByCheat(diamondAmount);
                        break;
                    case "set_player_level":
                        var level = UtilConvert.ToInt(array[1]);
                        // The level is set locally first and the server is then sent the value
                        // read back from userAsset.Level; no response callback is given.
                        GameMgr.Data.userAsset.SetLevel(level);
                        CheatRequest cheatRequest = new CheatRequest();
                        cheatRequest.command = "setPlayerLevel";
                        cheatRequest.parameters = new List<object>()
                        {
                            GameMgr.Data.userAsset.Level
                        };
                        GameServerAPI.Client.Game<CheatResponse>(cheatRequest, null, null);
                        break;
                    case "teamleader_levelup":
                        #region Code
                        // Needs both an id and a target level, e.g. "teamleader_levelup,3,10"
                        // splits to three elements.
                        if(array.Length < 3)
                        {
                            ShowAlert(MESSAGE_OPERATION_FAIL_INPUT_ERROR);
                            break;
                        }
                        var id = UtilConvert.ToInt(array[1]);
                        var levelTo = UtilConvert.ToInt(array[2]);
                        var cheat = new CheatRequest();
                        cheat.command = "setTeamLeaderLevel";
                        cheat.parameters = new List<object>()
                        {
                            id,
                            levelTo
                        };
                        // On success the local leader's exp is set to its full-exp value; the id
                        // is cast to TeamLeaderID, and a missing leader is skipped.
                        GameServerAPI.Client.Game<CheatResponse>(cheat, (response) =>
                        {
                            if(response.ret == 0)
                            {
                                var leader = GameMgr.Data.leaderData.GetTeamLeader((TeamLeaderID)id);
                                if(leader != null)
                                {
                                    leader.exp = leader.GetFullExp();
                                }
                            }
                            else
                            {
                                UniLog.Log("TeamLeader LevelUp Failed");
                            }
                        }, null);
                        #endregion
                        break;
                    case "clearasset":
                        // Recursively deletes the whole persistent data directory, then asks for a
                        // restart so the data is rebuilt on launch.
                        var di = new DirectoryInfo(VerConfig.PersistentDataPath);
                        if(di.Exists)
                        {
                            di.Delete(true);
                        }
                        ShowAlert(MESSAGE_OPERATION_SUCCESS_RESTART);
                        break;
                    case "giveup":
                        var ui = UI_Singleton<UI_Battle>.Instance;
                        // Goes through the battle UI's pause button handler.
                        ui.OnBtnPause();
                        break;
                    case "mem":
                        ShowAlert("Used Memory : " + UGUnityPlugins.GetUsedMemory());
                        break;
                    case "playrecord":
                        // The id has already been lowercased by ExecuteCommand.
                        var recordId = array[1];
                        System.Action checkSuccessOrNot = () => 
                        {
                            UniLog.LogWarning("Game record version does not match the current game.");
                        };
                        System.Action downloadFailed = () =>  
                        {
                            UniLog.LogError("Download record failed.");
                        };
                        ReplayManager.DownloadAndPlayGameRecord(recordId, checkSuccessOrNot, downloadFailed);
                        break;
                    case "versioncheck":
                        PvpEngine.versionCheck = !PvpEngine.versionCheck;
                        break;
                    case "sandbox":
                        GameMgr.EnterSandBox();
                        break;
                    case "checkrecord":
                        // array[1] has no commas left after the first split, so strs holds that
                        // one id; the callback logs whether each checked id matches.
                        var str = array[1];
                        var strs = str.Split(new char[]{','});
                        ReplayManager.OnGameRecordVersionCheck onGameRecordVersionCheck = (checkResult) =>
                        {
                            foreach(string item in checkResult.Keys)
                            {
                                bool isMatch = checkResult[item];
                                UniLog.LogWarning("recordId:" + item + " is match? " + isMatch);
                            }
                        };
                        ReplayManager.CheckGameRecordVersion(strs, onGameRecordVersionCheck);
                        break;
                    case "enableloghash":
                        PvpEngine.enableLogHash = !PvpEngine.enableLogHash;
                        break;
                    case "specifyopponent":
                        int invasionId = -1;
                        // Uses the first invasion point found on the earth view; with none, the
                        // command logs the failure text and sends nothing.
                        var points = UnityEngine.Object.FindObjectsOfType<UI_3DEarthPoint>();
                        foreach(var item in points)
                        {
                            if(item.pointType == EarthPointType.Invasion)
                            {
                                invasionId = item.pointID;
                                break;
                            }
                        }
                        string tip = "指定对手作弊命令运行失败.该命令需要在地球界面运行，并且地球界面上至少有一个玩家入侵点，输入的玩家id为7位字母id";
                        if(invasionId == -1)
                        {
                            UniLog.LogError(tip);
                            break;
                        }
                        var playerId = array[1];
                        var cheatMsg = new CheatRequest();
                        cheatMsg.command = "addOpponent";
                        // The player id was lowercased by ExecuteCommand and is upper-cased again
                        // here.
                        cheatMsg.parameters = new List<object>()
                        {
                            invasionId,
                            playerId.ToUpper()
                        };
                        GameServerAPI.Client.Game<CheatResponse>(cheatMsg, (response) =>
                        {
                            // A successful reply carries the new land as JSON, which is parsed and
                            // stored under its own id.
                            if(response.ret == 0 && response.result != null)
                            {
                                var data = response.result;
                                var land = EasyJson.ToObject<Land>(data);
                                GameMgr.Data.userLevels.SetLand(land.id, land);
                            }
                            else
                            {
                                UniLog.Log(tip);
                            }
                        }, null);
                        break;
                    case "resetlandguide":
                        ResetDataRequest resetNewLandGuideRequet = new ResetDataRequest();
                        // Everything happens in the reply callback: prefs are cleared, levels of
                        // type 0, 1 or 3 are saved at three stars, and guides are reset.
                        GameServerAPI.Client.Game<ResetDataResponse>(resetNewLandGuideRequet, (response) =>
                        {
                            SiegePrefs.Clear();
                            // 解锁主线副本的关卡
                            if(GameMgr.Data.userLevels != null)
                            {
                                foreach (MapLevelData mapLevelData in MapLevelData.GetAll().Values)
                                {
                                    if (mapLevelData.Type <= 1 || mapLevelData.Type == 3)
                                    {
                                        LevelManager.Instance.LevelSave(mapLevelData.ID, UserLevels.LevelStar.Star3, null);
                                    }
                                }
                            }

                            // 解锁系统指引功能
                            GuideController.Instance.ResetAllGuides();

                            ShowAlert(MESSAGE_OPERATION_SUCCESS_RESTART);
                        }, null);
                        break;
                    case "mini":
                        break;
                    case "finishpvenow":
                        // Only in PVE; "v" reports a win, "f" a loss, and any other argument is
                        // ignored.
                        if(GameMgr.gameType == GameType.PVE)
                        {
                            var isSuccessWin = array[1];
                            if(isSuccessWin == "v")
                            {
                                BTMissionSequencer.OnConsole(true);
                            }
                            else if(isSuccessWin == "f")
                            {
                                BTMissionSequencer.OnConsole(false);
                            }
                        }
                        break;
                    case "playergodmode":
                        var units = new List<Unit>();
                        // Collects every unit tagged with the player tag into the list.
                        UnitManager.GetUnitsByTag<Unit>(PlayerTag.Player.ToString(), ref units);
                        for(int i = 0, count = units.Count; i < count; i++)
                        {
                            // Units that are gone or lack a battle component are skipped.
                            if(units[i] && units[i].battle)
                            {
                                units[i].battle.isInvulnerable = true;
                                // Multiplies the first equipment's damage each time the command
                                // runs: 12 becomes 1200, then 120000.
                                units[i].battle.equipments[0].damage *= 100;
                                units[i].battle.equipments[0].attackInterval = 0.3f;
                            }
                        }
                        break;
                    case "senddeviceid":
                        var content = array[1];
                        // Subject is "DisplayName(Name) on <time>"; the body starts with the typed
                        // text and then lists the device identity fields, OS and device model.
                        UtilDebug.SendEmail(string.Format("{0}({1}) on {2}", GlobalManager.Instance.UserIdentity.DisplayName, 
                            GlobalManager.Instance.UserIdentity.Name, UtilTime.SystemTimeString), 
                            string.Format("{0}\n\n\t\"DeviceId\" : \"{1}\",\n\t\"Secret\" : \"{2}\",\n\nOS:{3}\nDeviceModel:{4}\n", content, 
                        UserIdentity.DeviceId, UserIdentity.Secret, 
                            Loginito.LoginWithDeviceRequest.Default.OS, Loginito.LoginWithDeviceRequest.Default.DeviceModel));
                        break;
                    default:
                        // Unknown commands collapse the console to its title button.
                        menu = 0;
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Selects which ErrorCatch list UnityLogWindow shows.
        /// </summary>
        public enum LogMode
        {
            Error,
            Warning,
            Normal
        }
    }
}
