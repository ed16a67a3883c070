/*
 * Drives the 3D earth map. Show rebuilds the set of revealed areas from the player's completed
 * main levels, asks the earth level view to place homeland, special, main, branch and land
 * markers, and wires five click handlers onto that view. Each handler reads the player's level and
 * land records plus static table data, plays a fly-in animation toward the clicked marker, then
 * fills and shows the shared introduction panel. InvaderType classifies a held land by its
 * occupant and is reused by Show, AreaClick and InvasionClick. Show must run before clicks arrive,
 * since it loads the introduction panel when it is absent and installs the handlers.
 */
namespace valriren
{
    using valriren.GameServer.Models;
    using valriren.UI.Framework;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class EarthController
    {
        /// <summary>
        /// Used as a set of area ids: values are always 0 and only keys are checked. Show clears
        /// and refills it, and main or branch levels whose Area is not a key are not placed on the
        /// map.
        /// </summary>
        private Dictionary<int, int> showAreaDic = new Dictionary<int, int>();

        /// <summary>
        /// Opens the area panel in one of two forms. For an area the player has completed, it
        /// tallies the area's small lands by occupant and sums the hourly output of the unoccupied
        /// ones; otherwise it lists the area's showcase rewards from the big map table.
        /// </summary>
        private void AreaClick(int id)
        {
            // Alternates icon and amount: even slots hold the Crystal, Titanium, Iron and Uranium
            // icons in that order, and odd slots start empty and later receive the matching
            // amount.
            string[] paramStr = new string[] { SiegeConfig.ResourcesInfo[ResourceType.Crystal].icon, string.Empty, SiegeConfig.ResourcesInfo[ResourceType.Titanium].icon, string.Empty, SiegeConfig.ResourcesInfo[ResourceType.Iron].icon, string.Empty, SiegeConfig.ResourcesInfo[ResourceType.Uranium].icon, string.Empty };
            // One running total per resource, indexed by the integer value of the resource type
            // returned for each land.
            int[] arrResourcesNum = new int[] { 0, 0, 0, 0 };
            if (GameMgr.Data.userLevels.AreaCompleted(id))
            {
                int unoccupiedNum = 0;
                int unknownNum = 0;
                int npcNum = 0;
                int playerNum = 0;
                int num5 = 0;
                int count = LevelManager.Instance.area_dic[id].small.Count;
                while (num5 < count)
                {
                    int index = LevelManager.Instance.area_dic[id].small[num5];
                    // Codes from InvaderType: 0 is a land with no occupant, 1 a type 2 invader
                    // with race 0, 2 a type 2 invader with another race, and 3 a player; 4, a land
                    // not held, falls through uncounted.
                    switch (InvaderType(index))
                    {
                        case 0:
                        {
                            MapPositionData tableData = MapPositionData.Get(index);
                            ResourceType restype = ResourceType.UR;
                            // Production is the table value for the land's resource building at
                            // its level, scaled by the land's percentage factor.
                            this.ComputeLandRes(tableData.ResourceID, tableData.ResourceLevel, tableData.ResourceFactor, out restype, out int production);
                            arrResourcesNum[(int) restype] += production;
                            unoccupiedNum++;
                            break;
                        }
                        case 1:
                            unknownNum++;
                            break;

                        case 2:
                            npcNum++;
                            break;

                        case 3:
                            playerNum++;
                            break;
                    }
                    num5++;
                }
                for (int i = 0; i < arrResourcesNum.Length; i++)
                {
                    // The total at index i becomes the text beside the i-th icon, so a zero total
                    // becomes the string 0 here.
                    paramStr[(i * 2) + 1] = arrResourcesNum[i].ToString();
                }
                for (int num7 = 1; num7 < paramStr.Length; num7 += 2)
                {
                    // Hides the icon of any resource with no amount. For example, amounts 120, 0,
                    // 0, 45 clear the Titanium and Iron icons, while their 0 texts stay in place.
                    if (string.IsNullOrEmpty(paramStr[num7]) || (paramStr[num7] == "0"))
                    {
                        paramStr[num7 - 1] = string.Empty;
                    }
                }
                // The denominator for the three ratios leaves out player-held lands. With 3
                // unoccupied, 1 type 2 and 2 type 1 lands plus one player land, it is 6, giving
                // 3/6, 1/6 and 2/6.
                int num8 = (unoccupiedNum + npcNum) + unknownNum;
                // The last PlayUI argument differs per panel form: 1 here, 0 for areas not yet
                // completed, 2 for levels, 3 for lands held by type 2 invaders, 4 for player lands
                // and 5 for resource lands.
                UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetAreaPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 1);
                // Both panel callbacks close the panel before playing the area animation for the
                // id the panel hands back.
                UI_3DEarthIntroductionNormal.Instance.SetOccupiedInformation(id, UtilLocalization.GetDisplayName(id.ToString()), UtilLocalization.GetDisplayDesc(id.ToString()), unoccupiedNum + "/" + num8, npcNum + "/" + num8, unknownNum + "/" + num8, paramStr, string.Empty, delegate (int areaId) {
                    UI_3DEarthIntroductionNormal.Instance.Close();
                    UI_3DEarthLevel.Instance.AreaPlayAnimation(areaId);
                });
                UI_3DEarthIntroductionNormal.Instance.Show();
            }
            else
            {
                BigMapLevelData data2 = BigMapLevelData.Get(id);
                // Reward values fill the amount slots in order, so the first reward pairs with the
                // Crystal icon; slots past the reward count stay empty and lose their icon below.
                for (int j = 0; j < data2.ShowReward.Length; j++)
                {
                    paramStr[(j * 2) + 1] = data2.ShowReward[j].ToString();
                }
                for (int num11 = 1; num11 < paramStr.Length; num11 += 2)
                {
                    if (string.IsNullOrEmpty(paramStr[num11]) || (paramStr[num11] == "0"))
                    {
                        paramStr[num11 - 1] = string.Empty;
                    }
                }
                UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetAreaPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 0);
                UI_3DEarthIntroductionNormal.Instance.SetUnoccupiedInformation(id, UtilLocalization.GetDisplayName(id.ToString()), UtilLocalization.GetDisplayDesc(id.ToString()), paramStr, delegate (int areaId) {
                    UI_3DEarthIntroductionNormal.Instance.Close();
                    UI_3DEarthLevel.Instance.AreaPlayAnimation(areaId);
                });
                UI_3DEarthIntroductionNormal.Instance.Show();
            }
        }

        /// <summary>
        /// Display variant for a single land's panel: returns the icon name of the building's
        /// resource type and the production as text.
        /// </summary>
        private void ComputeLandRes(UnitIDEnum BuildingID, int BuildLevel, int BuildingFactor, out string icon, out string production)
        {
            BuildingData data = BuildingData.Get(BuildingID);
            ResourceType resType = data.ResType;
            icon = SiegeConfig.ResourcesInfo[resType].icon;
            // Production times factor is divided as a float by 100 and then truncated toward zero
            // by the cast: a table value of 33 with factor 50 gives 16.5 and then 16.
            production = ((int) ((BuildingResLevelData.Get(BuildingID, BuildLevel).Production * BuildingFactor) / 100f)).ToString();
        }

        /// <summary>
        /// Numeric variant used for summing across an area's lands. It uses the same formula as the
        /// display variant but returns the resource type instead of its icon.
        /// </summary>
        private void ComputeLandRes(UnitIDEnum BuildingID, int BuildLevel, int BuildingFactor, out ResourceType restype, out int production)
        {
            BuildingData data = BuildingData.Get(BuildingID);
            restype = data.ResType;
            production = (int) ((BuildingResLevelData.Get(BuildingID, BuildLevel).Production * BuildingFactor) / 100f);
        }

        public void Hide()
        {
        }

        /// <summary>
        /// Ignores the clicked id. It sets the edit-mode game type first, then enters the home land
        /// with the configured main base id and starts the game.
        /// </summary>
        private void HomelandClick(int id)
        {
            GameMgr.gameType = GameType.AsyncPVP_EditMode;
            GameMgr.EnterHomeLand(SiegeConfig.MainBaseId);
            GlobalManager.Instance.GameStart();
        }

        /// <summary>
        /// Classifies a land for the map: 4 when the player's records have no such land; 0 when it
        /// has no invader or the invader type is neither 1 nor 2; 3 for type 1; 1 for type 2 with
        /// race 0; and 2 for type 2 with any other race.
        /// </summary>
        public static int InvaderType(int id)
        {
            if (!GameMgr.Data.userLevels.LandsContains(id))
            {
                return 4;
            }
            valriren.GameServer.Models.Land land = GameMgr.Data.userLevels.GetLand(id);
            if (land.invader == null)
            {
                return 0;
            }
            switch (land.invader.type)
            {
                case 1:
                    return 3;

                default:
                    return 0;

                case 2:
                    // A nonzero race breaks out of the switch and reaches the final return of 2.
                    if (land.invader.dynamicNpc.race != 0)
                    {
                        break;
                    }
                    return 1;
            }
            return 2;
        }

        /// <summary>
        /// Opens the panel for a small land. Lands absent from the player's records produce no
        /// panel, though InvaderType is still evaluated first.
        /// </summary>
        private void InvasionClick(int id)
        {
            int num = InvaderType(id);
            if (GameMgr.Data.userLevels.LandsContains(id))
            {
                // The flag is set only when the animation manager's object is already active.
                if (UI_3DEarthUIAnimationManager.Instance.gameObject.activeSelf)
                {
                    UI_3DEarthUIAnimationManager.Instance.DoNotCancel = true;
                }
                // Captured by the callbacks below, so they act on the invader that was present
                // when the panel opened.
                Invader invader = GameMgr.Data.userLevels.GetLand(id).invader;
                switch (num)
                {
                    case 0:
                    {
                        string production = string.Empty;
                        string icon = string.Empty;
                        MapPositionData data = MapPositionData.Get(id);
                        // Shows one land's production as text, with the /h suffix added below.
                        this.ComputeLandRes(data.ResourceID, data.ResourceLevel, data.ResourceFactor, out icon, out production);
                        UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetInvasionPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 5);
                        UI_3DEarthIntroductionNormal.Instance.SetResourceInformation(UtilLocalization.GetDisplayName(id.ToString()), UtilLocalization.GetDisplayName("GetResources"), icon, production + "/h");
                        UI_3DEarthIntroductionNormal.Instance.Show();
                        break;
                    }
                    case 1:
                    case 2:
                        UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetInvasionPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 3);
                        UI_3DEarthIntroductionNormal.Instance.SetSmallInformation(id, UtilLocalization.GetDisplayName(id.ToString()), "Lv." + invader.dynamicNpc.level, UtilLocalization.GetDisplayName("Capturedbyrobot"), delegate (int levelId) {
                            MiniLVResultConfig config = null;
                            // A positive template id builds the mini level from that template at
                            // the invader's level. Otherwise the level is generated from strength,
                            // seed and level. Either way it is then started for this land id.
                            if (invader.dynamicNpc.templateId > 0)
                            {
                                config = MiniLevelGenerator.CreateMiniLevelByIndex(invader.dynamicNpc.templateId, invader.dynamicNpc.level);
                            }
                            else
                            {
                                config = MiniLevelGenerator.CreateMiniLevel(invader.dynamicNpc.strength, invader.dynamicNpc.seed, invader.dynamicNpc.level);
                            }
                            LevelManager.Instance.MiniLevelSocut(config, GameMgr.Data.playerBattleData, id);
                        });
                        UI_3DEarthIntroductionNormal.Instance.Show();
                        // For lands flagged new, SetLandNew is called and the map's new marker is
                        // cancelled, passing 0 for this form and 1 for the player form.
                        if (GameMgr.Data.userLevels.GetLand(id).isNew)
                        {
                            GameMgr.Data.userLevels.SetLandNew(id);
                            UI_3DEarthLevel.Instance.CancelNew(id, 0);
                        }
                        break;

                    case 3:
                        UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetInvasionPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 4);
                        // Two callbacks: the first scouts the occupying player for this land, and
                        // the second changes the invading player for the id the panel returns and
                        // then closes the panel.
                        UI_3DEarthIntroductionNormal.Instance.SetPlayerInformation(id, invader.player.name, "Lv." + invader.player.level, UtilLocalization.GetDisplayName("Capturedbyplayer"), GameMgr.Data.userLevels.GetLand(id).isScouted, delegate (int levelId) {
                            LevelSingleton<AsyncPVPManager>.Instance.ScoutPlayer(invader.player, id);
                        }, delegate (int levelId) {
                            LevelManager.Instance.ChangeInvasionPlayer(levelId);
                            UI_3DEarthIntroductionNormal.Instance.Close();
                        });
                        UI_3DEarthIntroductionNormal.Instance.Show();
                        if (GameMgr.Data.userLevels.GetLand(id).isNew)
                        {
                            GameMgr.Data.userLevels.SetLandNew(id);
                            UI_3DEarthLevel.Instance.CancelNew(id, 1);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the panel for a main map level, showing its stars and lock state. When it has no
        /// stars, it also shows what clearing the level unlocks and its diamond reward.
        /// </summary>
        private void LevelsClick(int id)
        {
            MapLevelData data2 = MapLevelData.Get(id);
            // Stays 0 when the level is not in the player's main records, and a 0 value also
            // selects the reward section below.
            int curStars = 0;
            if (UI_3DEarthUIAnimationManager.Instance.gameObject.activeSelf)
            {
                UI_3DEarthUIAnimationManager.Instance.DoNotCancel = true;
            }
            if (GameMgr.Data.userLevels.MainContains(id))
            {
                curStars = (int) GameMgr.Data.userLevels.GetMainLevel(id).stars;
            }
            UI_3DEarthUIAnimationManager.Instance.PlayUI(UI_3DEarthTouch.Instance.m_camera, UI_3DEarthLevel.Instance.GetLevelsPoint(id).largeTrans.gameObject, UI_3DEarthIntroductionNormal.Instance.gameObject, 2);
            string param = string.Empty;
            bool isPlay = true;
            bool isShowContent = true;
            // Two lock cases. An unmet previous level (0 means no prerequisite) disables play and
            // hides the unlock content. A player level below Levelrequired disables play but keeps
            // the content. The text is wrapped in a red colour tag closed by [-].
            if (!GameMgr.Data.userLevels.MainContains(data2.PreviousLevel) && (data2.PreviousLevel != 0))
            {
                param = "[ff0000]" + UtilLocalization.GetDisplayName("Locked") + "[-]";
                isPlay = false;
                isShowContent = false;
            }
            else if (GameMgr.Data.userAsset.Level < data2.Levelrequired)
            {
                param = "[ff0000]" + string.Format(UtilLocalization.GetDisplayName("Playerneed"), data2.Levelrequired) + "[-]";
                isPlay = false;
            }
            UI_3DEarthIntroductionNormal.Instance.SetNormalInformation(id, UtilLocalization.GetDisplayName(id.ToString()), param, UtilLocalization.GetDisplayDesc(id.ToString()), curStars, delegate (int levelId) {
                // Rechecks at press time with different tests: first the asset's level limit
                // check, then a previous-level check applied only when Type is not 0. The level is
                // scouted only when both pass.
                if (GameMgr.Data.userAsset.CheckLevelLimit(data2.Levelrequired))
                {
                    UIAlert.ShowTip(string.Empty, string.Format(UtilLocalization.GetDisplayName("LevelLock"), data2.Levelrequired), AlertStyle.Normal);
                }
                else if ((data2.Type != 0) && !GameMgr.Data.userLevels.MainContains(data2.PreviousLevel))
                {
                    UIAlert.ShowTip(string.Empty, UtilLocalization.GetDisplayName("Locked"), AlertStyle.Normal);
                }
                else
                {
                    LevelManager.Instance.PVELevelScout(levelId);
                }
            }, isPlay);
            if (curStars == 0)
            {
                string displayName = string.Empty;
                string unlockName = string.Empty;
                string descontent = string.Empty;
                string desContentSec = string.Empty;
                string desContentThi = string.Empty;
                // Takes the first unit unlock tied to this level and builds three description keys
                // from its id.
                foreach (UnitUnlockData data3 in UnitUnlockData.GetAll(false).Values)
                {
                    if (data3.UnlockMainLv == id)
                    {
                        unlockName = data3.ID.ToString();
                        displayName = UtilLocalization.GetDisplayName(unlockName);
                        descontent = UtilLocalization.GetDisplayName(unlockName + "_1_desc");
                        desContentSec = UtilLocalization.GetDisplayName(unlockName + "_2_desc");
                        desContentThi = UtilLocalization.GetDisplayName(unlockName + "_3_desc");
                        break;
                    }
                }
                // Falls back to a player skill unlock only when no unit matched. Its icon name
                // swaps Skill for icon in the id, and only the first description is set. If
                // nothing matches either, the panel gets empty names.
                if (string.IsNullOrEmpty(unlockName))
                {
                    foreach (PlayerSkillUnlockData data4 in PlayerSkillUnlockData.GetAll(false).Values)
                    {
                        if (data4.UnlockMainLv == id)
                        {
                            unlockName = data4.ID.ToString().Replace("Skill", "icon");
                            displayName = UtilLocalization.GetDisplayName(data4.ID.ToString());
                            descontent = UtilLocalization.GetDisplayName(data4.ID.ToString() + "_1_desc");
                            break;
                        }
                    }
                }
                int rewardID = data2.RewardID;
                // The diamond count comes from the reward table row named by the level's RewardID.
                string diamonds = RewardsData.Get(rewardID).Diamond.ToString();
                UI_3DEarthIntroductionNormal.Instance.SetRewardsInformation(displayName, unlockName, descontent, desContentSec, desContentThi, diamonds, isShowContent);
            }
            else
            {
                UI_3DEarthIntroductionNormal.Instance.HideRewardsInformation();
            }
            UI_3DEarthIntroductionNormal.Instance.Show();
        }

        /// <summary>
        /// Rebuilds the map when the earth level view exists. It then makes sure the introduction
        /// panel is loaded and points the view's click delegates at this controller.
        /// </summary>
        public void Show()
        {
            if (UI_3DEarthLevel.Instance != null)
            {
                if (!UI_3DEarthLevel.Instance.gameObject.activeSelf)
                {
                    UI_3DEarthLevel.Instance.gameObject.SetActive(true);
                }
                // The revealed-area set is rebuilt from scratch on each call; an area listed by
                // several completed main levels is added once.
                this.showAreaDic.Clear();
                foreach (MapLevelData data in MapLevelData.GetAll(false).Values)
                {
                    if (GameMgr.Data.userLevels.MainContains(data.ID))
                    {
                        for (int i = 0; i < data.ShowAeras.Length; i++)
                        {
                            if (!this.showAreaDic.ContainsKey(data.ShowAeras[i]))
                            {
                                this.showAreaDic.Add(data.ShowAeras[i], 0);
                            }
                        }
                    }
                }
                UI_3DEarthLevel.Instance.Init();
                UI_3DEarthLevel.Instance.AddHomeland(0);
                UI_3DEarthLevel.Instance.AddSpecial(0);
                foreach (AreaInfo info in LevelManager.Instance.area_dic.Values)
                {
                    foreach (LevelInfo info2 in info.main.Values)
                    {
                        // Marker state: 2 when completed; 1 when the previous level is completed
                        // and the player level is high enough; 3 when the previous level is
                        // completed but the player level is below Levelrequired; 0 otherwise. For
                        // example, a level whose predecessor is done but which needs level 10 for
                        // a level 8 player gets 3.
                        int type = 0;
                        MapLevelData data2 = MapLevelData.Get(info2.id);
                        if (GameMgr.Data.userLevels.MainContains(info2.id))
                        {
                            type = 2;
                        }
                        else if (GameMgr.Data.userLevels.MainContains(data2.PreviousLevel))
                        {
                            type = 1;
                            if (GameMgr.Data.userAsset.Level < data2.Levelrequired)
                            {
                                type = 3;
                            }
                        }
                        if (this.showAreaDic.ContainsKey(data2.Area))
                        {
                            UI_3DEarthLevel.Instance.AddMainLevel(info2.id, type);
                        }
                    }
                    // Branch levels follow the same state rules, checked against the main records.
                    foreach (LevelInfo info3 in info.branch.Values)
                    {
                        int num2 = 0;
                        MapLevelData data3 = MapLevelData.Get(info3.id);
                        if (GameMgr.Data.userLevels.MainContains(info3.id))
                        {
                            num2 = 2;
                        }
                        else if (GameMgr.Data.userLevels.MainContains(data3.PreviousLevel))
                        {
                            num2 = 1;
                            if (GameMgr.Data.userAsset.Level < data3.Levelrequired)
                            {
                                num2 = 3;
                            }
                        }
                        if (this.showAreaDic.ContainsKey(data3.Area))
                        {
                            UI_3DEarthLevel.Instance.AddBranch(info3.id, num2);
                        }
                    }
                    for (int j = 0; j < info.small.Count; j++)
                    {
                        int type = InvaderType(info.small[j]);
                        string invadeName = string.Empty;
                        string lv = string.Empty;
                        // Only player-held lands carry a name and level label; other types pass
                        // empty strings.
                        if (type == 3)
                        {
                            invadeName = GameMgr.Data.userLevels.GetLand(info.small[j]).invader.player.name;
                            lv = "Lv." + GameMgr.Data.userLevels.GetLand(info.small[j]).invader.player.level;
                        }
                        // Lands the player does not hold are not placed.
                        if (type != 4)
                        {
                            UI_3DEarthLevel.Instance.AddInvasion(info.small[j], type, invadeName, lv, GameMgr.Data.userLevels.GetLand(info.small[j]).isNew);
                        }
                    }
                }
            }
            // The panel is loaded once, reparented under the animation manager and closed so that
            // it starts hidden.
            if (UI_3DEarthIntroductionNormal.Instance == null)
            {
                UIManager.LoadUI("Earth/3DEarthUIDrawing_Unoccupied");
                UIManager.LoadUI("Earth/3DEarthIntroduction");
                UI_3DEarthIntroductionNormal.Instance.transform.parent = UI_3DEarthUIAnimationManager.Instance.transform;
                UI_3DEarthIntroductionNormal.Instance.Close();
            }
            // Handlers are reassigned on every call, and the daily handler is cleared.
            UI_3DEarthLevel.Instance.area_delegate = new Action<int>(this.AreaClick);
            UI_3DEarthLevel.Instance.homeland_delegate = new Action<int>(this.HomelandClick);
            UI_3DEarthLevel.Instance.special_delegate = new Action<int>(this.SpecialClick);
            UI_3DEarthLevel.Instance.levels_delegate = new Action<int>(this.LevelsClick);
            UI_3DEarthLevel.Instance.invasion_delegate = new Action<int>(this.InvasionClick);
            UI_3DEarthLevel.Instance.daily_delegate = null;
        }

        /// <summary>
        /// Ignores the clicked id. After setting the game type, it switches to the synchronous PvP
        /// preparation system with a null parameter.
        /// </summary>
        private void SpecialClick(int id)
        {
            GameMgr.gameType = GameType.SyncPVP_Prepare;
            GameMgr.SwitchSys(new PrepareSysPara(null));
        }
    }
}
