/*
 * Runs a step-by-step tutorial in which every GuideIDEnum step has a GuideState, kept in a
 * TutorialData object that Load deserializes from the player's server setting and SyncToServer
 * writes back as JSON. Game code calls the Check* methods at UI moments, and CheckGuide starts a
 * step only when its state is Active, sending it through Start to a handler in mStartFuncs that
 * points UI_GuideView at the matching button or earth point. State changes made by Active,
 * Running, Done and Ignor stay in memory until Save, DoneAndSave or SaveGuideData syncs them. Load
 * must run first, because it creates mTutorialData and calls Init, which rebuilds the lookup
 * tables and repairs the earth and schoolfield steps from the saved args. Once the data is marked
 * finished, every step reads as Done and guide state writes are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren.UI;
using valriren.UI.Defense;
using valriren.UI.Framework;

namespace valriren.Guide
{
    public class GuideController
    {
        /// <summary>
        /// Pairs the earth point id used when highlighting the region with the one used when
        /// highlighting the level; ChooseRegion and ChooseLevel pass these values to ChoosePoint as
        /// pointID.
        /// </summary>
        public struct EarthLevelInfo
        {
            public int region;
            public int level;
        }

        /// <summary>
        /// Callback run by OnEnd when the step it is registered for in mEndFuncs ends.
        /// </summary>
        public delegate void GuideEndFunc();
        /// <summary>
        /// Handler stored in mStartFuncs; args[0] is the UI object the step points at, and its
        /// concrete type depends on the step id.
        /// </summary>
        public delegate void GuideStartFunc(GuideIDEnum id, params object[] args);

        /// <summary>
        /// Key into mTutorialData.args under which the chosen earth guide level is persisted;
        /// ActiveEarthPoint writes it and InitEarth and RecorrectBattleGuide read it.
        /// </summary>
        private const string k_EarthChooseLevel = "k_EarthChooseRegion";
        /// <summary>
        /// The two level constants are the only keys of earthPoints, so only these two levels can
        /// drive the earth guide; both share the region constant below.
        /// </summary>
        private const int v_EarthChooseRegion_Pve02 = 101102;
        private const int v_EarthChooseRegion_AsyncPvp = 101201;
        private const int v_EarthChooseRegion_Id = 101101;

        /// <summary>
        /// Key into mTutorialData.args holding the schoolfield guide unit, stored as the int value
        /// of a UnitIDEnum.
        /// </summary>
        private const string k_SchoolfieldEnterUnitId = "k_SchoolfieldEnterUnitId";
        #region Instance
        static private GuideController mInstance = null;
        /// <summary>
        /// Lazily creates the single controller on first access and logs a warning when it does;
        /// the static Active, Done and IsDone helpers all go through this instance.
        /// </summary>
        static public GuideController Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GuideController();

                    UniLog.LogWarning("------------------------------ GuideController is called.");
                }

                return mInstance;
            }
        }
  
        /// <summary>
        /// Fills the fixed lookup tables: which guide step covers each stage of building a given
        /// unit, the two earth levels the guide can use, and which team leader goes with each
        /// schoolfield unit. Saved guide data is not read here; that happens in Init.
        /// </summary>
        public GuideController()
        {
            GuideBuildings = new Dictionary<UnitIDEnum, BuildingGuideInfo>();
            GuideBuildings.Add(UnitIDEnum.US_Schoolfield, new BuildingGuideInfo { build = GuideIDEnum.US_Schoolfield_Build, list = GuideIDEnum.US_Schoolfield_List, confirm = GuideIDEnum.US_Schoolfield_Confirm, instant = GuideIDEnum.US_Schoolfield_Instant, useDiamond = GuideIDEnum.US_Schoolfield_UseDiamond, settingGuide = GuideIDEnum.US_Schoolfield_Enter});
            GuideBuildings.Add(UnitIDEnum.US_MilitaryAcademy, new BuildingGuideInfo { settingGuide = GuideIDEnum.US_MilitaryAcademy_Enter });
            GuideBuildings.Add(UnitIDEnum.US_Outpost, new BuildingGuideInfo { settingGuide = GuideIDEnum.US_Outpost_Enter });
            GuideBuildings.Add(UnitIDEnum.US_TechCenter, new BuildingGuideInfo { settingGuide = GuideIDEnum.US_TechCenter_Enter });
            GuideBuildings.Add(UnitIDEnum.US_CommandCenter, new BuildingGuideInfo { });
            GuideBuildings.Add(UnitIDEnum.US_TitaniumSmelter, new BuildingGuideInfo { settingGuide = GuideIDEnum.None });

            isClickBattleToEarth = true;

            earthPoints = new Dictionary<int, EarthLevelInfo>();
            earthPoints.Add(v_EarthChooseRegion_Pve02, new EarthLevelInfo { region = v_EarthChooseRegion_Id, level = v_EarthChooseRegion_Pve02});
            earthPoints.Add(v_EarthChooseRegion_AsyncPvp, new EarthLevelInfo { region = v_EarthChooseRegion_Id, level = v_EarthChooseRegion_AsyncPvp});

            mSchoolfieldInfo = new Dictionary<UnitIDEnum, SchoolfieldSettingsInfo>();
            mSchoolfieldInfo.Add(UnitIDEnum.UU_Mitrailleur, new SchoolfieldSettingsInfo { teamleaderId = TeamLeaderID.Morrison});
            mSchoolfieldInfo.Add(UnitIDEnum.UU_Crab, new SchoolfieldSettingsInfo { teamleaderId = TeamLeaderID.Victor});
        }
        #endregion

        private TutorialData mTutorialData = null;
        /// <summary>
        /// Per building, the guide ids for the build, list, confirm, instant, useDiamond and
        /// settings steps; lookups that find no entry simply skip the guide.
        /// </summary>
        public Dictionary<UnitIDEnum, BuildingGuideInfo> GuideBuildings;
        /// <summary>
        /// Reverse of GuideBuildings for the list steps only, mapping a list guide id back to its
        /// building; InitBuildGuides rebuilds it.
        /// </summary>
        private Dictionary<GuideIDEnum, UnitIDEnum> mBuildGuides = null;
        /// <summary>
        /// Order matters: Running states are reset first so the later earth and schoolfield checks
        /// see Active, and InitEarth and InitSchoolfield read mTutorialData.args directly, so
        /// mTutorialData must already be non-null, which Load guarantees before calling this.
        /// </summary>
        public void Init()
        {
            InitAllGuideStates();

            InitBuildGuides();

            InitStartFuncs();

            InitEndFuncs();

            InitEarth();

            InitSchoolfield();

            // Caches whether the ForceMove step is complete; with no tutorial data or finished
            // data this is true, since GetGuideState then reports Done.
            this.isForceMoveOver = GetGuideState(GuideIDEnum.ForceMove) == GuideState.Done;
        }

        #region Main APIs
        /// <summary>
        /// Returns true when there is nothing left to guide (no data or finished), so callers treat
        /// the moment as handled, and true when the step is Active and was passed to Start; bad
        /// args or a step that is not Active give false. The true result does not mean a handler
        /// was found.
        /// </summary>
        public bool CheckGuide(GuideIDEnum id, params object[] args)
        {
            if (mTutorialData == null || mTutorialData.finished)
            {
                return true;
            }

            // Every handler casts args[0], so a call without a first argument is refused here
            // before it reaches Start.
            if (args == null || args.Length <= 0)
            {
                UniLog.LogErrorFormat("CheckGuide args is NULL.");
                return false;
            }

            if (args[0] == null)
            {
                UniLog.LogWarningFormat("CheckGuide args[0] is NULL.");
                return false;
            }

            if (NeedGuide(id))
            {
                Start(id, args);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a real step while the tutorial is unfinished and the step's state is
        /// exactly Active; None, Running, Done and Ignor all give false.
        /// </summary>
        public bool NeedGuide(GuideIDEnum id)
        {
            // Logged before the None and finished checks, so it also reports steps that are then
            // rejected.
            UniLog.LogFormat("--------NeedGuide[{0}]:{1}", id, GetGuideState(id));

            if (id == GuideIDEnum.None)
            {
                return false;
            }

            if (mTutorialData == null || mTutorialData.finished)
            {
                return false;
            }

            return GetGuideState(id) == GuideState.Active;           
        }

        /// <summary>
        /// Moves a step to Active only from None, so a step that is already Running, Done or Ignor
        /// is never re-armed by this call.
        /// </summary>
        public void ActiveIfPossible(GuideIDEnum id)
        {
            if (GetGuideState(id) == GuideState.None)
            {
                Active(id);
            }
        }

        /// <summary>
        /// Builds the dialog key for a step. Example: US_Schoolfield_Enter with no guide unit
        /// chosen falls back to UU_Mitrailleur and gives
        /// "guide_US_Schoolfield_Enter_UU_Mitrailleur"; EarthChooseRegion while
        /// earthPointInfo.level is 101102 gives "guide_EarthChooseRegion_pve".
        /// </summary>
        public string DialogId(GuideIDEnum id)
        {
            if(id == GuideIDEnum.US_Schoolfield_Enter || id == GuideIDEnum.US_Schoolfield_ChooseTeamleader || id == GuideIDEnum.US_Schoolfield_ChooseUnit)
            {
                UnitIDEnum unitId = US_Schoolfield_GuideUnitId == UnitIDEnum.None ? UnitIDEnum.UU_Mitrailleur : US_Schoolfield_GuideUnitId;
                return string.Format("guide_{0}_{1}", id, unitId);
            }

            // An earth step whose stored level matches neither constant, including the default
            // earthPointInfo before InitEarth sets it, falls through to the plain key.
            if (id == GuideIDEnum.EarthChooseRegion || id == GuideIDEnum.EarthEnterRegion || id == GuideIDEnum.EarthChooseLevel || id == GuideIDEnum.EarthEnterLevel)
            {               
                if(earthPointInfo.level == v_EarthChooseRegion_Pve02)
                {
                    return string.Format("guide_{0}_pve", id);
                }
                else if(earthPointInfo.level == v_EarthChooseRegion_AsyncPvp)
                {
                    return string.Format("guide_{0}_asyncpvp", id);
                }
            }

            return string.Format("guide_{0}", id);
        }

        /// <summary>
        /// A step saved while Running was interrupted before it ended, so on startup it goes back
        /// to Active and can be shown again; every enum value is checked, including ones never
        /// stored, which read as None and are left alone.
        /// </summary>
        void InitAllGuideStates()
        {
            foreach (var v in System.Enum.GetValues(typeof(GuideIDEnum)))
            {
                GuideIDEnum id = (GuideIDEnum)v;
                if (GetGuideState(id) == GuideState.Running)
                {
                    UniLog.LogWarningFormat("--------------GuideController.InitAllGuideStates: Reset {0} from Running -> Active", id.ToString());

                    SetGuideState(id, GuideState.Active);
                }
            }
        }

        /// <summary>
        /// Runs the callback at most once per step: it runs only while the step is not Done, then
        /// the step is marked Done and saved. With finished or missing tutorial data IsDone is
        /// true, so the callback never runs.
        /// </summary>
        public static void CheckToRun(GuideIDEnum id, System.Action callback)
        {
            if (!IsDone(id))
            {
                callback();
                DoneAndSave(id);
            }
        }
            
        public static bool IsDone(GuideIDEnum id)
        {
            return Instance.GetGuideState(id) == GuideState.Done;
        }

        /// <summary>
        /// Treats Active, None and Running as not done; Done and Ignor both count as done here, and
        /// Save relies on this to decide whether the whole tutorial can be finished.
        /// </summary>
        public bool isNotDone(GuideIDEnum id)
        {
            var state = GuideController.Instance.GetGuideState(id);

            return state == GuideState.Active || state == GuideState.None || state == GuideState.Running;
        }

        /// <summary>
        /// Active, Running and Done only change the in-memory state; nothing reaches the server
        /// until Save or a SaveGuideData call.
        /// </summary>
        public static void Active(GuideIDEnum id)
        {
            UniLog.LogWarningFormat("--------------GuideController.<color=#ff0000ff>Active</color>: {0}", id);

            SetGuideState(id, GuideState.Active);
        }

        public static void Running(GuideIDEnum id)
        {
            UniLog.LogWarningFormat("--------------GuideController.<color=#00ff00ff>Running</color>: {0}", id);

            SetGuideState(id, GuideState.Running);
        }
        public static void Done(GuideIDEnum id)
        {
            UniLog.LogWarningFormat("--------------GuideController.<color=#0000ffff>Done</color>: {0}", id);

            SetGuideState(id, GuideState.Done);
        }

        /// <summary>
        /// Marks the step Done and syncs right away; Save may instead finish the whole tutorial if
        /// no step remains undone.
        /// </summary>
        public static void DoneAndSave(GuideIDEnum id)
        {
            Done(id);

            Instance.Save();
        }

        /// <summary>
        /// Ignor is a separate state that isNotDone counts as done but IsDone does not, so an
        /// ignored step no longer blocks Save from finishing the tutorial yet CheckToRun would
        /// still run its callback.
        /// </summary>
        public static void Ignor(GuideIDEnum id)
        {
            SetGuideState(id, GuideState.Ignor);
        }

        /// <summary>
        /// Drops writes for GuideIDEnum.None, so calling Done or Active with a building's unset
        /// guide id does nothing.
        /// </summary>
        static void SetGuideState(GuideIDEnum id, GuideState state)
        {
            if (id == GuideIDEnum.None)
            {
                return;
            }

            Instance.SaveGuide(id, state);
        }

        /// <summary>
        /// Reports Done for everything when there is no data or the tutorial is finished, and None
        /// for a step that has never been written.
        /// </summary>
        public GuideState GetGuideState(GuideIDEnum id)
        {
            if (mTutorialData == null || mTutorialData.finished)
            {
                return GuideState.Done;
            }

            if (mTutorialData.guides.ContainsKey(id))
            {
                return mTutorialData.guides[id];
            }
            else
            {
                return GuideState.None;
            }           
        }

        /// <summary>
        /// Adds or overwrites the step's state; ignored once the data is finished, so state cannot
        /// change after FinishAllGuides.
        /// </summary>
        public void SaveGuide(GuideIDEnum id, GuideState state)
        {
            if (mTutorialData == null || mTutorialData.finished)
            {
                return;
            }

            if (mTutorialData.guides.ContainsKey(id))
            {
                mTutorialData.guides[id] = state;
            }
            else
            {
                mTutorialData.guides.Add(id, state);
            }
        }

        /// <summary>
        /// Stores an int argument and immediately calls Save, so each argument write also syncs to
        /// the server; unlike SaveGuide it does not check the finished flag.
        /// </summary>
        private void SaveGuideData(string k, int v)
        {
            if (mTutorialData.args.ContainsKey(k))
            {

                mTutorialData.args[k] = v;
            }
            else
            {
                mTutorialData.args.Add(k, v);
            }

            Save();
        }

        /// <summary>
        /// Missing keys read as -1, which is neither earth level key, so InitEarth treats a missing
        /// level as "no earth guide".
        /// </summary>
        private int GetGuideData(string k)
        {
            if (mTutorialData.args.ContainsKey(k))
            {
                return mTutorialData.args[k];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Set once by Init from the ForceMove step's state; nothing else shown here changes it.
        /// </summary>
        public bool isForceMoveOver { get; set; }
        #endregion

        #region Sync Algorithm: connect server and client
        /// <summary>
        /// Reads the tutorial JSON from the player's setting; if the setting is null or its JSON is
        /// empty, whatever mTutorialData already held is kept, and only when there is none at all
        /// is a fresh TutorialData created, after which Init rebuilds everything.
        /// </summary>
        public void Load(valriren.GameServer.Models.PlayerSetting ps)
        {
            if (ps != null)
            {   
                string json = ps.tutorial;

                UniLog.LogWarning("******************* Load:\n" + json);

                if (!string.IsNullOrEmpty(json))
                {
                    mTutorialData = ZenneRex.EasyJson.EasyJson.ToObject<TutorialData>(json);
                }
            }
            else
            {
                UniLog.LogWarning("******************* Load PlayerSetting is NULL");
            }

            if (mTutorialData == null)
            {
                mTutorialData = new TutorialData();
            }

            Init();
        }

        /// <summary>
        /// Syncs the current data when any step is still not done by isNotDone; only when every
        /// enum value passes does it switch to FinishAllGuides, which also syncs. Nothing is sent
        /// when there is no data or it is already finished.
        /// </summary>
        public void Save()
        {
            if (mTutorialData == null || mTutorialData.finished)
            {
                return;
            }

            // Stops at the first unfinished step, so a single SyncToServer call covers the whole
            // data set.
            foreach (var v in System.Enum.GetValues(typeof(GuideIDEnum)))
            {
                GuideIDEnum id = (GuideIDEnum)v;
                if (isNotDone(id))
                {
                    SyncToServer();
                    return;
                }
            }

            FinishAllGuides();
        }

        /// <summary>
        /// Marks the tutorial finished and clears all steps and args before syncing; from then on
        /// GetGuideState reports Done and SaveGuide ignores writes.
        /// </summary>
        public void FinishAllGuides()
        {
            if (mTutorialData == null)
            {
                mTutorialData = new TutorialData();
            }

            mTutorialData.finished = true;
            mTutorialData.args.Clear();
            mTutorialData.guides.Clear();

            SyncToServer();
        }

        /// <summary>
        /// Clears every step and arg and marks the data unfinished, then syncs; the earth and
        /// schoolfield defaults are only re-seeded on the next Init.
        /// </summary>
        public void ResetAllGuides()
        {
            if (mTutorialData == null)
            {
                mTutorialData = new TutorialData();
            }

            mTutorialData.finished = false;
            mTutorialData.args.Clear();
            mTutorialData.guides.Clear();
            SyncToServer();
        }

        /// <summary>
        /// Serializes the whole TutorialData into the same PlayerSetting.tutorial field that Load
        /// reads, so each sync sends the full state rather than a change.
        /// </summary>
        private void SyncToServer()
        {
            var json = ZenneRex.EasyJson.EasyJson.ToJson(mTutorialData);

            UniLog.LogWarning("******************* SyncToServer:\n" + json);

            ZenneRex.GameServerSDK.GameServerAPI.Client.Game(
                new valriren.GameServer.SavePlayerSettingRequest
                {
                    setting =
                        new valriren.GameServer.Models.PlayerSetting
                        {
                            tutorial = json
                        }
                });
        }
        #endregion

        #region Building Guide APIs
        /// <summary>
        /// Reuses the dictionary when it exists so repeated Init calls do not grow it; buildings
        /// with no list step are skipped, and if two buildings share a list id the first one
        /// enumerated keeps it.
        /// </summary>
        private void InitBuildGuides()
        {
            if(mBuildGuides == null)
            {
                mBuildGuides = new Dictionary<GuideIDEnum, UnitIDEnum>();
            }
            else
            {
                mBuildGuides.Clear();
            }

            foreach(var kv in GuideBuildings)
            {
                var value = kv.Value;
                if(value.list != GuideIDEnum.None)
                {
                    if(!mBuildGuides.ContainsKey(value.list))
                    {
                        mBuildGuides.Add(value.list, kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the building whose list step is currently Active, so the build list can tell
        /// which entry to point at; UnitIDEnum.None when no list step is active.
        /// </summary>
        public UnitIDEnum BuildingId
        {
            get
            {
                foreach(var kv in mBuildGuides)
                {
                    if(NeedGuide(kv.Key))
                    {
                        return kv.Value;
                    }
                }

                return UnitIDEnum.None;
            }            
        }

        /// <summary>
        /// Returns true only when the build step, or a resumed instant step, was started. If the
        /// building already exists the build steps are stale, so RecoveryBuildGuide marks them Done
        /// and may re-arm the instant steps instead.
        /// </summary>
        private bool CheckBuildGuide(UnitIDEnum id)
        {
            if(!GuideBuildings.ContainsKey(id))
            {
                return false;
            }

            var build = GuideBuildings[id].build;

            if (build != GuideIDEnum.None)
            {
                // GetSingleBuilding returns a BaseUnit, and the if tests it through Unity's object
                // truth check.
                BaseUnit standard = DefenseManager.Instance.GetSingleBuilding(id);
                if (standard)
                {
                    UniLog.LogWarningFormat("CheckBuildGuide Fail @{0}: because it is already exist!!!", id.ToString());

                    return RecoveryBuildGuide(standard);
                }

                // Arms a fresh build step before checking it, so a new player gets the guide
                // without any prior activation; a step that is Done or Ignor stays that way.
                ActiveIfPossible(build);
                return CheckGuide(build, UI_Defense.Instance);
            }

            return false;
        }

        /// <summary>
        /// The next four methods pass the UI args for one building stage to CheckGuide and ignore
        /// whether it started; unknown buildings do nothing.
        /// </summary>
        public void CheckBuildList(UnitIDEnum id, params object[] args)
        {
            if (GuideBuildings.ContainsKey(id))
            {
                CheckGuide(GuideBuildings[id].list, args);
            }
        }

        public void CheckBuildConfirm(UnitIDEnum id, params object[] args)
        {
            if (GuideBuildings.ContainsKey(id))
            {
                CheckGuide(GuideBuildings[id].confirm, args);
            }
        }
            
        public void CheckBuildInstant(UnitIDEnum id, params object[] args)
        {
            if (GuideBuildings.ContainsKey(id))
            {
                CheckGuide(GuideBuildings[id].instant, args);
            }
        }

        public void CheckUseDiamond(UnitIDEnum id, params object[] args)
        {
            if (GuideBuildings.ContainsKey(id))
            {
                CheckGuide(GuideBuildings[id].useDiamond, args);
            }
        }

        /// <summary>
        /// True when the building has an entry and its instant step is Active, letting callers
        /// decide whether to show the instant-finish guide.
        /// </summary>
        public bool NeedBuildInstant(UnitIDEnum id)
        {
            if (GuideBuildings.ContainsKey(id))
            {
                return NeedGuide(GuideBuildings[id].instant); 
            }

            return false;
        }

        /// <summary>
        /// Starts a building's settings step only once the building exists and has finished
        /// construction, and, for the schoolfield, only when a guide unit was chosen; the BaseUnit
        /// is passed as args[0] for BuildingEnterSettings.
        /// </summary>
        private bool CheckBuildingSettingGuide(UnitIDEnum id)
        {
            if (!GuideBuildings.ContainsKey(id))
            {
                return false;
            }

            var settingGuide = GuideBuildings[id].settingGuide;
            if(settingGuide != GuideIDEnum.None)
            {
                BaseUnit standard = DefenseManager.Instance.GetSingleBuilding(id);
                if (!standard)
                {
                    UniLog.LogWarningFormat("CheckBuildingSettingGuide Fail @{0}: because it is not exist!!!", id.ToString());
                    return false;
                }

                if (standard.cacheData.state == DefenseBuildingState.Building)
                {
                    return false;
                }

                // Reaching this point means the building is in place, so a false result here ends
                // the settings guide for good instead of waiting.
                if (!shouldStartBuildingSettingGuide(settingGuide))
                {
                    return false;
                }

                ActiveIfPossible(settingGuide);

                return CheckGuide(settingGuide, standard);
            }

            return false;
        }

        /// <summary>
        /// Only the schoolfield enter step has an extra condition: with no guide unit chosen the
        /// whole schoolfield settings sequence is marked Done and the step is not started.
        /// </summary>
        private bool shouldStartBuildingSettingGuide(GuideIDEnum id)
        {
            if(id == GuideIDEnum.US_Schoolfield_Enter)
            {
                if(US_Schoolfield_GuideUnitId == UnitIDEnum.None)
                {
                    RecoverySchoolfieldSettingsGuide();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tries, in priority order, the schoolfield build step, its settings step, resuming an
        /// interrupted schoolfield unit step, and the first battle step, stopping at the first that
        /// starts a guide.
        /// </summary>
        public void CheckDefenseGuide()
        {
            if(CheckBuildGuide(UnitIDEnum.US_Schoolfield))
            {
                return;
            }

            if(CheckBuildingSettingGuide(UnitIDEnum.US_Schoolfield))
            {
                return;
            }

            if(RecorrectSchoolfieldSettingsGuide())
            {
                return;
            }

            if (RecorrectBattleGuide())
            {
                return;
            }
        }

        /// <summary>
        /// Building that just finished and whose settings step was armed; CheckBuildDone later
        /// starts that step with it.
        /// </summary>
        BaseUnit mUnitBuildDone = null;
        /// <summary>
        /// A building with a settings step only has that step armed here, and the step starts later
        /// through CheckBuildDone; any other finished building makes the general defense chain run
        /// again.
        /// </summary>
        public void BuildDone(BaseUnit u)
        {
            if(GuideBuildings.ContainsKey(u.unitID))
            {
                BuildingGuideInfo buildingInfo = GuideBuildings[u.unitID];
                if(buildingInfo.settingGuide != GuideIDEnum.None)
                {
                    Active(GuideBuildings[u.unitID].settingGuide);
                    mUnitBuildDone = u;
                    return;
                }
            }

            CheckDefenseGuide();  
        }

        /// <summary>
        /// Starts the settings step of the last building recorded by BuildDone; does nothing if
        /// BuildDone has not recorded one.
        /// </summary>
        public void CheckBuildDone()
        {
            if(mUnitBuildDone == null)
            {
                return;
            }

            if(GuideBuildings.ContainsKey(mUnitBuildDone.unitID))
            {
                CheckGuide(GuideBuildings[mUnitBuildDone.unitID].settingGuide, mUnitBuildDone);
            }
        }
        #endregion

        #region Earth Guide APIs
        /// <summary>
        /// Starts true so that the first CheckEarthGuide call tries the region step once; later
        /// calls only try the homeland step.
        /// </summary>
        public bool isClickBattleToEarth;

        /// <summary>
        /// Clears the flag before checking, so the region step is offered only on the first call
        /// even when it does not start; if it does not start, the homeland step is tried instead.
        /// </summary>
        public void CheckEarthGuide()
        {
            if(isClickBattleToEarth)
            {
                isClickBattleToEarth = false;
                if(CheckGuide(GuideIDEnum.EarthChooseRegion, UI_3DEarthTouch.Instance))
                {
                    return;
                }
            }

            CheckGuide(GuideIDEnum.EarthEnterHomeland, UI_3DEarthTouch.Instance);
        }

        /// <summary>
        /// The region step takes precedence over the level step for the same intro panel, and only
        /// one of them is started per call.
        /// </summary>
        public void CheckEarthEnterGuide(params object[] args)
        {
            if(CheckGuide(GuideIDEnum.EarthEnterRegion, args))
            {
                return;
            }

            if(CheckGuide(GuideIDEnum.EarthEnterLevel, args))
            {
                return;
            }
        }

        /// <summary>
        /// The earth point the guide is currently aimed at; it holds the struct default until
        /// InitEarth or ActiveEarthPoint assigns one of the earthPoints entries.
        /// </summary>
        EarthLevelInfo earthPointInfo;
        Dictionary<int, EarthLevelInfo> earthPoints;

        /// <summary>
        /// Only a player who has never touched the region step is started on the Pve02 level.
        /// </summary>
        private void ActiveEarthPointIfPossible()
        {
            if (GetGuideState(GuideIDEnum.EarthChooseRegion) == GuideState.None)
            {
                ActiveEarthPoint(v_EarthChooseRegion_Pve02);
            }
        }

        /// <summary>
        /// Aims the earth guide at a level, re-activates the region step whatever its state,
        /// persists the level in args (which also saves) and resets the earth view.
        /// </summary>
        private void ActiveEarthPoint(int level)
        {
            if(!earthPoints.ContainsKey(level))
            {
                UniLog.LogErrorFormat("{0} not set as Guide Level...", level);
            }

            earthPointInfo = earthPoints[level];

            SetGuideState(GuideIDEnum.EarthChooseRegion, GuideState.Active);
            SaveGuideData(k_EarthChooseLevel, level);
            UI_3DEarthTouch.SetEarthOriginalState();
        }

        /// <summary>
        /// Example: a new player has ChooseRegion at None, so ActiveEarthPoint(101102) stores
        /// 101102, which is then found and gives earthPointInfo {101101, 101102}.
        /// </summary>
        private void InitEarth()
        {
            ActiveEarthPointIfPossible();

            // A level missing from args (-1) or not in earthPoints means no earth guide applies,
            // so the four earth steps are closed; with finished data these Done calls are ignored.
            int level = GetGuideData(k_EarthChooseLevel);
            if(!earthPoints.ContainsKey(level))
            {
                Done(GuideIDEnum.EarthChooseRegion);
                Done(GuideIDEnum.EarthEnterRegion);
                Done(GuideIDEnum.EarthChooseLevel);
                Done(GuideIDEnum.EarthEnterLevel);
            }
            else
            {
                earthPointInfo = earthPoints[level];
            }
        }
        #endregion

        #region End Func Event
        /// <summary>
        /// Only US_Schoolfield_ChooseUnit has an end action; OnEnd needs Init to have run, since
        /// the dictionary is created there.
        /// </summary>
        Dictionary<GuideIDEnum, GuideEndFunc> mEndFuncs = null;

        private void InitEndFuncs()
        {
            mEndFuncs = new Dictionary<GuideIDEnum, GuideEndFunc>();
            mEndFuncs.Add(GuideIDEnum.US_Schoolfield_ChooseUnit, OnSchoolfieldChooseUnitEnd);
        }
        /// <summary>
        /// Called when a step ends; runs its registered end action if there is one, otherwise does
        /// nothing.
        /// </summary>
        public void OnEnd(GuideIDEnum id)
        {
            if (id == GuideIDEnum.None)
            {
                return;
            }

            if (mEndFuncs.ContainsKey(id))
            {
                mEndFuncs[id]();
            }
        }
        #endregion

        #region Some feedbacks
        /// <summary>
        /// Finishing the Pve02 level arms the homeland step and resets the earth view so the
        /// homeland point can be highlighted next.
        /// </summary>
        public void OnCompletePVELevel(int level)
        {
            UniLog.LogWarningFormat("-----[GUIDE]------CheckOnCompletePVELevel: {0}", level);

            if (level == v_EarthChooseRegion_Pve02)
            {
                SetGuideState(GuideIDEnum.EarthEnterHomeland, GuideState.Active);

                UI_3DEarthTouch.SetEarthOriginalState();
            }
        }
   
        /// <summary>
        /// Choosing the Crab unit moves the earth guide to the AsyncPvp level and re-activates the
        /// region step; any other unit leaves the earth guide as it is.
        /// </summary>
        private void OnSchoolfieldChooseUnitEnd()
        {
            UniLog.LogWarningFormat("-----[GUIDE]------OnSchoolfieldChooseUnitEnd: {0}", US_Schoolfield_GuideUnitId);
            if(US_Schoolfield_GuideUnitId == UnitIDEnum.UU_Crab)
            {
                ActiveEarthPoint(v_EarthChooseRegion_AsyncPvp);
            }
        }
        #endregion

        #region Recorrect Some Guide States
        /// <summary>
        /// Closes out the build, confirm and list steps of an existing building. If it is still
        /// under construction and has an instant step, the unit is selected and the instant and
        /// diamond steps are re-armed, and true tells the caller a guide is pending.
        /// </summary>
        private bool RecoveryBuildGuide(BaseUnit u)
        {
            UnitIDEnum unitID = u.unitID;

            if (GuideBuildings.ContainsKey(unitID))
            {
                Done(GuideBuildings[unitID].build);
                Done(GuideBuildings[unitID].confirm);
                Done(GuideBuildings[unitID].list);

                if (u.cacheData.state == DefenseBuildingState.Building)
                {
                    // With no instant step the two Done calls receive None and are dropped by
                    // SetGuideState, so this branch only returns false.
                    if(GuideBuildings[unitID].instant == GuideIDEnum.None)
                    {
                        Done(GuideBuildings[unitID].instant);
                        Done(GuideBuildings[unitID].useDiamond);

                        return false;
                    }                                            

                    // Selecting the unit first means the progress dialog that the instant step
                    // points at belongs to this building.
                    UI_TouchOnDefense.Instance.CurrentUnit = u;
                    Active(GuideBuildings[unitID].instant);
                    Active(GuideBuildings[unitID].useDiamond);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Marks every schoolfield settings step Done, ending that sequence whatever stage it had
        /// reached.
        /// </summary>
        private void RecoverySchoolfieldSettingsGuide()
        {
            Done(GuideIDEnum.US_Schoolfield_Enter);
            Done(GuideIDEnum.US_Schoolfield_ChooseTeamleader);
            Done(GuideIDEnum.US_Schoolfield_ChooseUnit);
            Done(GuideIDEnum.US_Schoolfield_UnitInstant);
            Done(GuideIDEnum.US_Schoolfield_UnitUseDiamond);
            Done(GuideIDEnum.US_Schoolfield_UnitExit);
            Done(GuideIDEnum.US_Schoolfield_TeamleaderExit);
        }

        /// <summary>
        /// Returns true only when an interrupted schoolfield run is resumed: the enter step is
        /// done, the unit-instant step is not, and the chosen unit's team leader is still creating
        /// units. All other cases, except having no chosen or known unit, close the whole sequence.
        /// </summary>
        public bool RecorrectSchoolfieldSettingsGuide()
        {
            if(US_Schoolfield_GuideUnitId == UnitIDEnum.None)
            {
                return false;
            }

            if(!mSchoolfieldInfo.ContainsKey(US_Schoolfield_GuideUnitId))
            {
                return false;
            }

            UnitIDEnum unitID = UnitIDEnum.US_Schoolfield;
            BaseUnit standard = DefenseManager.Instance.GetSingleBuilding(unitID);
            if (!standard)
            {
                UniLog.LogWarningFormat("CheckBuildingSettingGuide Fail @{0}: because it is not exist!!!", unitID.ToString());

                RecoverySchoolfieldSettingsGuide();

                return false;
            }

            if (IsDone(GuideIDEnum.US_Schoolfield_Enter))
            {
                if(isNotDone(GuideIDEnum.US_Schoolfield_UnitInstant))
                {
                    var teamleaderId = mSchoolfieldInfo[US_Schoolfield_GuideUnitId].teamleaderId;
                    // The team leader comes from mSchoolfieldInfo for the chosen unit, e.g.
                    // UU_Crab maps to Victor.
                    if (UtilExtern.isCreatingUnit(GameMgr.Data.leaderData, teamleaderId))
                    {
                        Active(GuideIDEnum.US_Schoolfield_UnitInstant);

                        UI_TouchOnDefense.Instance.CurrentUnit = standard;

                        UI_Defense.Instance.m_focusOnNormalBuilding.OnOpen();

                        return true;
                    }
                }
            }

            // Reached when the enter step is not done, the unit step is already done, or no unit
            // is being created; the sequence is closed so it cannot stall half-way.
            RecoverySchoolfieldSettingsGuide();

            return false;
        }
            

        /// <summary>
        /// Repairs a building whose build step is not Done even though the unit exists, by passing
        /// it to RecoveryBuildGuide; buildings without a build step are left alone.
        /// </summary>
        public void RecorrectGuideState(BaseUnit u)
        {
            UnitIDEnum unitID = u.unitID;
            if (!GuideBuildings.ContainsKey(unitID))
            {
                return;
            }

            BuildingGuideInfo buildingInfo = GuideBuildings[unitID];
            if (buildingInfo.build == GuideIDEnum.None)
            {
                return;
            }

            if (IsDone(buildingInfo.build))
            {
                return;
            }

            UniLog.LogWarningFormat("****************** {0} 's GuideState = {1} is error, and reset it to be correct.", unitID, GetGuideState(GuideBuildings[unitID].build));
            RecoveryBuildGuide(u);
        }

        /// <summary>
        /// Arms FirstBattle while the region step is still Active on the Pve02 level, then checks
        /// it either way, so a FirstBattle armed earlier is also picked up.
        /// </summary>
        private bool RecorrectBattleGuide()
        {
            int level = GetGuideData(k_EarthChooseLevel);
            if(NeedGuide(GuideIDEnum.EarthChooseRegion) && level == v_EarthChooseRegion_Pve02)
            {
                Active(GuideIDEnum.FirstBattle);
            }

            return CheckGuide(GuideIDEnum.FirstBattle, UI_Defense.Instance);
        }
        #endregion

        #region US_Schoolfield_GuideUnitId APIs
        /// <summary>
        /// Backing field for US_Schoolfield_GuideUnitId; it changes only through
        /// SetSchoolfieldGuideUnitId.
        /// </summary>
        UnitIDEnum mSchoolfieldChooseUnitId;
        public UnitIDEnum US_Schoolfield_GuideUnitId
        {
            get
            {
                return mSchoolfieldChooseUnitId;
            }
        }

        /// <summary>
        /// Public entry for choosing the schoolfield guide unit; it saves after the setter, which
        /// has already saved through SaveGuideData.
        /// </summary>
        public void ActiveSchoolfieldUnitGuide(UnitIDEnum value, bool bGuide = true)
        {
            SetSchoolfieldGuideUnitId(value, bGuide);
            Save();
        }

        /// <summary>
        /// Persists the unit in args first. Setting None closes the schoolfield settings sequence;
        /// any other unit arms the enter step when bGuide is true.
        /// </summary>
        private void SetSchoolfieldGuideUnitId(UnitIDEnum value, bool bGuide = true)
        {
            UniLog.LogWarning("------------ SetSchoolfieldGuideUnitId: " + value.ToString() + " ...");
            mSchoolfieldChooseUnitId = value;

            SaveGuideData(k_SchoolfieldEnterUnitId, (int)US_Schoolfield_GuideUnitId);

            if (US_Schoolfield_GuideUnitId == UnitIDEnum.None)
            {
                RecoverySchoolfieldSettingsGuide();
            }
            else if (bGuide)
            {
                Active(GuideIDEnum.US_Schoolfield_Enter);
            }
        }

        private struct SchoolfieldSettingsInfo
        {
            public TeamLeaderID teamleaderId;
        }
        Dictionary<UnitIDEnum, SchoolfieldSettingsInfo> mSchoolfieldInfo;

        /// <summary>
        /// A new player gets UU_Mitrailleur with the enter step armed. Otherwise the saved unit is
        /// restored: armed again if the enter step is unfinished, kept without re-arming while the
        /// unit-instant step is pending, and cleared to None once both are done.
        /// </summary>
        private void InitSchoolfield()
        {
            if (GetGuideState(GuideIDEnum.US_Schoolfield_Enter) == GuideState.None)
            {
                SetSchoolfieldGuideUnitId(UnitIDEnum.UU_Mitrailleur, true);
            }
            else
            {
                // GetGuideData returns -1 for a missing key, so the cast can yield a value that
                // matches no named unit.
                var unitId = (UnitIDEnum)GetGuideData(k_SchoolfieldEnterUnitId);
                if(unitId != UnitIDEnum.None)
                {
                    if (IsDone(GuideIDEnum.US_Schoolfield_Enter))
                    {
                        if (isNotDone(GuideIDEnum.US_Schoolfield_UnitInstant))
                        {
                            SetSchoolfieldGuideUnitId(unitId, false);
                        }
                        else
                        {
                            SetSchoolfieldGuideUnitId(UnitIDEnum.None, false);
                        }
                    }
                    else
                    {
                        SetSchoolfieldGuideUnitId(unitId, true);
                    }
                }                    
            }
        }

        /// <summary>
        /// Team leader for the current guide unit, falling back to Morrison when the unit has no
        /// entry.
        /// </summary>
        public TeamLeaderID Schoolfield_GuideTeamleaderId
        {
            get
            {
                if (mSchoolfieldInfo.ContainsKey(US_Schoolfield_GuideUnitId))
                {
                    return mSchoolfieldInfo[US_Schoolfield_GuideUnitId].teamleaderId;
                }

                return TeamLeaderID.Morrison;
            }
        }
        #endregion

        #region DefenseManager Event
        /// <summary>
        /// Maps each step to the handler that highlights its control. The titanium smelter and
        /// schoolfield build steps share the same handlers, and each handler's casts decide what
        /// the caller must put in args.
        /// </summary>
        void InitStartFuncs()
        {
            mStartFuncs = new Dictionary<GuideIDEnum, GuideStartFunc>()
            {
                { GuideIDEnum.US_TitaniumSmelter_Build, Build },
                { GuideIDEnum.US_TitaniumSmelter_List, ChooseBuildingItem },
                { GuideIDEnum.US_TitaniumSmelter_Confirm, BuildConfirm },
                { GuideIDEnum.US_TitaniumSmelter_Instant, BuildInstant },
                { GuideIDEnum.US_TitaniumSmelter_UseDiamond, BuildUseDiamond },


             

                { GuideIDEnum.US_Schoolfield_Build, Build },
                { GuideIDEnum.US_Schoolfield_List, ChooseBuildingItem },
                { GuideIDEnum.US_Schoolfield_Confirm, BuildConfirm },
                { GuideIDEnum.US_Schoolfield_Instant, BuildInstant },
                { GuideIDEnum.US_Schoolfield_UseDiamond, BuildUseDiamond },
                { GuideIDEnum.US_Schoolfield_Enter, BuildingEnterSettings },
                { GuideIDEnum.US_Schoolfield_ChooseTeamleader,BuildingCellItem},
                { GuideIDEnum.US_Schoolfield_ChooseUnit, BuildingCellItem},
                { GuideIDEnum.US_Schoolfield_UnitInstant, SchoolfieldFinishUnitsInstant},
                { GuideIDEnum.US_Schoolfield_UnitUseDiamond, SchoolfieldFinishUnitsUseDiamond},
                { GuideIDEnum.US_Schoolfield_UnitExit, BuildingGoBack},
                { GuideIDEnum.US_Schoolfield_TeamleaderExit, BuildingGoBack},
                

                { GuideIDEnum.FirstPutin, FirstPutin },
                { GuideIDEnum.FirstRefill, FirstRefillUnits},


                { GuideIDEnum.EarthChooseRegion, ChooseRegion},
                { GuideIDEnum.EarthChooseLevel, ChooseLevel},
                { GuideIDEnum.EarthEnterRegion, EarthRegionButton},
                { GuideIDEnum.EarthEnterLevel, EarthLevelButton},
                { GuideIDEnum.EarthEnterHomeland, EarthEnterHomeland},

   

                { GuideIDEnum.FirstBattle, StartBattle},
            };
        }

        /// <summary>
        /// Built in Init; Start returns early while it is null.
        /// </summary>
        Dictionary<GuideIDEnum, GuideStartFunc> mStartFuncs = null;
        /// <summary>
        /// Checks the same conditions as CheckGuide again and calls the step's handler; steps
        /// without a handler are ignored, and the step's state is not changed here.
        /// </summary>
        private void Start(GuideIDEnum id, params object[] args)
        {
            if (mTutorialData == null || mTutorialData.finished)
            {
                return;
            }

            if (id == GuideIDEnum.None)
            {
                return;
            }

            if (args == null || args.Length <= 0)
            {
                return;
            }

            if (args[0] == null)
            {
                return;
            }

            if (mStartFuncs == null)
            {
                return;
            }

            if (mStartFuncs.ContainsKey(id))
            {
                mStartFuncs[id](id, args);
            }
        }

        /// <summary>
        /// args[0] must be the UI_Defense; the guide points at its battle button.
        /// </summary>
        private void StartBattle(GuideIDEnum id, params object[] args)
        {
            UI_Defense defense = (UI_Defense)args[0];
            UIButton uiControl = defense.m_battleButton;
            GameObject content = defense.m_battleButton.gameObject;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl, true);
        }

        /// <summary>
        /// Highlights the earth point whose pointID equals the current region, and ChooseLevel
        /// below does the same with the current level.
        /// </summary>
        private void ChooseRegion(GuideIDEnum id, params object[] args)
        {
            UniLog.LogFormat("GuideController.ChooseRegion:" + earthPointInfo.region);

            ChoosePoint((UI_3DEarthTouch)args[0], earthPointInfo.region, id);
        }

        private void ChooseLevel(GuideIDEnum id, params object[] args)
        {
            UniLog.LogFormat("GuideController.ChooseLevel:" + earthPointInfo.level);

            ChoosePoint((UI_3DEarthTouch)args[0], earthPointInfo.level, id);
        }

        /// <summary>
        /// Uses the first child point whose pointID matches; if none matches, no guide view is
        /// shown.
        /// </summary>
        private void ChoosePoint(UI_3DEarthTouch ui, int pointId, GuideIDEnum id)
        {
            UI_3DEarthPoint[] points = ui.GetComponentsInChildren<UI_3DEarthPoint>();
            if (points != null)
            {
                for(int i = 0, count = points.Length; i < count; ++i)
                {
                    if(points[i].pointID == pointId)
                    {
                        var light = points[i].GetComponentInChildren<tk2dSprite>();
                        UI_GuideView.Show(new UIGuideCommand(id), light);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Registers CheckLevelGuide so that once the camera moves into the region the level step
        /// is checked, then points at the intro panel's "Enter" button, with its parent as the
        /// highlighted content.
        /// </summary>
        private void EarthRegionButton(GuideIDEnum id, params object[] args)
        {
            UI_3DEarthTouch.Instance.RegisterCameraMoveDelegate(CheckLevelGuide);

            UI_3DEarthIntroductionNormal intro = (UI_3DEarthIntroductionNormal)args[0];
            UI_ButtonClick uiControl = UtilExtern.GetComponentInChildrenByName<UI_ButtonClick>(intro.gameObject, "Enter", true);
            GameObject content = uiControl.transform.parent.gameObject;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// Same lookup as EarthRegionButton but without the camera callback, so entering a level
        /// does not chain to another step.
        /// </summary>
        private void EarthLevelButton(GuideIDEnum id, params object[] args)
        {
            UI_3DEarthIntroductionNormal intro = (UI_3DEarthIntroductionNormal)args[0];
            UI_ButtonClick uiControl = UtilExtern.GetComponentInChildrenByName<UI_ButtonClick>(intro.gameObject, "Enter", true);
            GameObject content = uiControl.transform.parent.gameObject;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// Points at the earth point whose pointID is 0.
        /// </summary>
        private void EarthEnterHomeland(GuideIDEnum id, params object[] args)
        {
            ChoosePoint((UI_3DEarthTouch)args[0], 0, id);
        }

        /// <summary>
        /// Unregisters itself first so the level step is checked only on the first camera move
        /// after the region is entered.
        /// </summary>
        private void CheckLevelGuide()
        {
            UI_3DEarthTouch.Instance.UnregisterCameraMoveDelegate(CheckLevelGuide);

            CheckGuide(GuideIDEnum.EarthChooseLevel, UI_3DEarthTouch.Instance);
        }
            

        /// <summary>
        /// All AI is switched off through AllAIActive(false) before the refill button is
        /// highlighted.
        /// </summary>
        private void FirstRefillUnits(GuideIDEnum id, params object[] args)
        {
            BehaviourTreeOwnerUtil.AllAIActive(false);

            UI_UnitBtn owner = (UI_UnitBtn)args[0];
            GameObject content = owner.gameObject;
            UIButton uiControl = owner.m_refillButton;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        private void FirstPutin(GuideIDEnum id, params object[] args)
        {
            UI_UnitBtn owner = (UI_UnitBtn)args[0];
            GameObject content = owner.gameObject;
            UIButton uiControl = owner.button;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// args[0] must be the UI_Defense; the guide points at its build button.
        /// </summary>
        private void Build(GuideIDEnum id, params object[] args)
        {
            UI_Defense defense = (UI_Defense)args[0];
            UIButton uiControl = defense.m_buildButton;
            GameObject content = defense.m_buildButton.gameObject;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl, true);
        }

        /// <summary>
        /// Needs two args: the list entry's GameObject and its button; Start only checks args[0],
        /// so callers must supply args[1].
        /// </summary>
        private void ChooseBuildingItem(GuideIDEnum id, params object[] args)
        {
            GameObject content = (GameObject)args[0];
            UIButton uiControl = (UIButton)args[1];

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl, true);
        }

        private void BuildConfirm(GuideIDEnum id, params object[] args)
        {
            UI_DB_BuildConfirm owner = (UI_DB_BuildConfirm)args[0];
            GameObject content = owner.m_yesButton.gameObject;
            UIButton uiControl = owner.m_yesButton;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// Uses a UIGuideMayCancelCommand, as BuildUseDiamond does, so the instant-finish and
        /// diamond steps use the cancellable command rather than UIGuideCommand.
        /// </summary>
        private void BuildInstant(GuideIDEnum id, params object[] args)
        {
            UI_DB_Progress owner = (UI_DB_Progress)args[0];
            GameObject content = owner.m_yesButton.gameObject;
            UIButton uiControl = owner.m_yesButton;

            UI_GuideView.Show(new UIGuideMayCancelCommand(id), content, uiControl);
        }

        private void BuildUseDiamond(GuideIDEnum id, params object[] args)
        {
            UI_DBAlertBuyTime owner = (UI_DBAlertBuyTime)args[0];
            GameObject content = owner.m_diamondButton.gameObject;
            UIButton uiControl = owner.m_diamondButton;

            UI_GuideView.Show(new UIGuideMayCancelCommand(id), content, uiControl);
        }

        /// <summary>
        /// Selects the building and moves the camera to it before pointing at the focus panel's
        /// open button, so the button belongs to that building.
        /// </summary>
        private void BuildingEnterSettings(GuideIDEnum id, params object[] args)
        {
            BaseUnit owner = (BaseUnit)args[0];
            UI_TouchOnDefense.Instance.CurrentUnit = owner;
            CameraController.instance.CameraPosition = owner.transform.position;

            UI_DB_FocusOn focusOn = UI_Defense.Instance.m_focusOnNormalBuilding;
            GameObject content = focusOn.m_3openButton.gameObject;
            UIButton uiControl = focusOn.m_3openButton;
            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// Shared by the team leader and unit choice steps; args[0] is the UICell whose button is
        /// highlighted.
        /// </summary>
        private void BuildingCellItem(GuideIDEnum id, params object[] args)
        {
            UICell cell = (UICell)args[0];
            GameObject content = cell.CellButton.gameObject;
            UIButton uiControl = cell.CellButton;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl);
        }

        /// <summary>
        /// Passes the UI_TeamConfig to the cancellable command along with the step id.
        /// </summary>
        private void SchoolfieldFinishUnitsInstant(GuideIDEnum id, params object[] args)
        {
            UI_TeamConfig owner = (UI_TeamConfig)args[0];
            GameObject content = owner.m_finishBtn.gameObject;
            UIButton uiControl = owner.m_finishBtn;

            UI_GuideView.Show(new UIGuideMayCancelCommand(id, owner), content, uiControl);
        }

        /// <summary>
        /// args[0] is the alert and args[1] must be the UI_TeamConfig, which goes to the
        /// cancellable command.
        /// </summary>
        private void SchoolfieldFinishUnitsUseDiamond(GuideIDEnum id, params object[] args)
        {
            UIAlert owner = (UIAlert)args[0];
            GameObject content = owner.m_confirmButton.gameObject;
            UIButton uiControl = owner.m_confirmButton;

            UI_GuideView.Show(new UIGuideMayCancelCommand(id, (UI_TeamConfig)args[1]), content, uiControl);
        }

        /// <summary>
        /// Shared by both schoolfield exit steps; args[0] is the back button itself, shown with an
        /// upward arrow.
        /// </summary>
        private void BuildingGoBack(GuideIDEnum id, params object[] args)
        {
            UIButton uiControl = (UIButton)args[0];
            GameObject content = uiControl.gameObject;

            UI_GuideView.Show(new UIGuideCommand(id), content, uiControl, GuideArrowDirection.Up);
        }
        #endregion
    }
}
