/*
 * Exercises the homeland managers end to end against StandInServer. Each test first edits the
 * server's player (resources, buildings, commanders, skills) and adds rows to config tables in a
 * private copy of Resources. EnterHomeland then starts the engine, reloads the tables, hooks the
 * client's request and error events and logs in, so GameMgr.Data reflects that player. The tests
 * repeat the steps the UI would take, pump frames until timers run out, and check local state
 * together with the command names sent and the absence of game errors. Dispose unhooks the events
 * and logs out only if EnterHomeland got as far as the login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ZenneRex.GameServerSDK;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The homeland jobs: base building, army training, tech, commanders and the zeppelin, with
    /// GameMgr.Data filled from the game-server stand-in's player by the login and the managers
    /// made and updated by HomelandSys.
    /// </summary>
    [Collection("Engine")]
    public class HomelandJobsTests : IDisposable
    {
        private readonly StandInServer m_server;
        private readonly string m_folder = NewFolder("homeland");
        private readonly string m_resources;
        /// <summary>
        /// Set just before the login starts, so Dispose unhooks the events and logs out even when
        /// the wait for the login then fails.
        /// </summary>
        private bool m_loggedIn;
        /// <summary>
        /// The commands that the game sends and the game errors that come back, from the login on.
        /// </summary>
        private readonly List<string> m_sent = new List<string>();
        private readonly List<GameServerError> m_errors = new List<GameServerError>();

        public HomelandJobsTests()
        {
            // Copying happens before StartServer, so a copied gameserver.json cannot overwrite the
            // one written for the new port, and a copied ReplayConfig.json is there to be
            // repointed.
            m_resources = CopyResources(m_folder);
            m_server = StartServer(m_resources);
        }

        public void Dispose()
        {
            if (m_loggedIn)
            {
                // Delegates made from the same method group on the same list compare equal, so -=
                // removes exactly what EnterHomeland added.
                GameServerAPI.Client.OnRequestEvent -= m_sent.Add;
                GameServerAPI.Client.OnGameErrorEvent -= m_errors.Add;
            }
            StopServer(m_server, m_loggedIn);
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        private string ConfigPath(string table)
        {
            return Path.Combine(m_resources, "Config", table + ".json");
        }

        /// <summary>
        /// Adds rows to a config table of the test's Resources (JSON keyed "ID#", as UtilConfig
        /// reads), after the repository's rows.
        /// </summary>
        private void AddConfig(string table, string rows)
        {
            string json = File.ReadAllText(ConfigPath(table)).Trim();
            // Strips the outer braces of the single JSON object; for example {"a#":{…}} leaves
            // "a#":{…}.
            string old = json.Substring(1, json.Length - 2).Trim();
            // A comma goes in only when rows already exist, so an empty table {} becomes {rows}.
            // Rows are appended, not merged, so a key already present appears twice.
            File.WriteAllText(ConfigPath(table), "{" + old + (old.Length > 0 ? "," : string.Empty) + rows + "}");
        }

        /// <summary>
        /// Starts the game, logs in and enters the homeland as the main menu's start button does
        /// (GameMgr.EnterHomeLand: HomelandSys makes the managers and updates them every frame).
        /// The homeland tables are read again from this test's Resources (they are kept for the
        /// process).
        /// </summary>
        private void EnterHomeland()
        {
            StartEngine(m_folder);
            GameMgr.Init();
            // The reloads come after StartEngine has pointed the engine at this test's Resources
            // and before the login, so managers made on entering the homeland see the rows that
            // were added.
            BuildingData.GetAll(true);
            BuildingResLevelData.GetAll(true);
            BuildingQuantityLimitData.GetAll(true);
            PlayerSkillLevelData.GetAll(true);
            UserLevelData.GetAll(true);
            // Hooked before LoginAndWait, so commands sent during the login are recorded too;
            // tests that compare exact sequences filter by prefix to leave them out.
            GameServerAPI.Client.OnRequestEvent += m_sent.Add;
            GameServerAPI.Client.OnGameErrorEvent += m_errors.Add;
            m_loggedIn = true;
            LoginAndWait();
            GameMgr.EnterHomeLand(SiegeConfig.MainBaseId);
            // One frame lets HomelandSys run before the tests query the managers through
            // GetInstance.
            EngineHost.RunFrames(1);
        }

        /// <summary>
        /// A building as UtilUnit makes it from its prefab: the prefab hangs under an inactive root,
        /// so it does not wake, as a prefab that is not in the scene does not.
        /// </summary>
        private static Building CreateBuilding(UnitIDEnum id)
        {
            var assets = new GameObject("Assets");
            // The root is made inactive before the prefab is parented, so the Building added below
            // is never active in the hierarchy, like an asset prefab; UtilUnit.Create makes the
            // live instance.
            assets.SetActive(false);
            var prefab = new GameObject(id.ToString());
            prefab.transform.parent = assets.transform;
            prefab.AddComponent<Building>().m_unitID = id;
            return (Building)UtilUnit.Create(prefab.GetComponent<Building>(), PlayerTag.Player.ToString());
        }

        /// <summary>
        /// A building of the base placed in the homeland as UI_TouchOnDefense.InitBuildings places
        /// it.
        /// </summary>
        private static Building Place(DefenseManager manager, UnitIDEnum id)
        {
            Building building = CreateBuilding(id);
            // The saved record is matched by unit id alone, so the first building of that type in
            // the base's list is taken, and the result is null if the base has none.
            building.cacheData = GameMgr.Data.GetBase(SiegeConfig.MainBaseId).buildings.Find(b => b.id == id);
            building.DefenseData = manager.GetDefenseData(building);
            manager.AddBuilding(building);
            return building;
        }

        /// <summary>
        /// Runs frames for a while, so that the server's answers to the commands sent come back.
        /// </summary>
        private static void RunFramesFor(double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                EngineHost.RunFrames(1);
                // The short sleep leaves time for socket replies between frames; each pass takes
                // at least 5 ms, so 0.5 s runs at most about 100 frames.
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void BuildingASmelterSpendsItsCostAndEndsAfterItsTimeWithTheServerTold()
        {
            // The login copies this crystal into GameMgr.Data.userAsset; the level-1 cost of 100
            // then leaves the 400 asserted below, so the first Cost entry is crystal.
            m_server.Player.resources[(int)ResourceType.Crystal] = 500;
            // Rows are keyed ID#Level#; a Time of 1 makes the build last one second, so the wait
            // stays short.
            AddConfig("BuildingResLevelConfig",
                "\"US_CrystalSmelter#1#\":{\"ID\":\"US_CrystalSmelter\",\"Level\":1,\"MaxLevel\":2,\"Cost\":[100,0,0,0],\"Time\":1,\"Production\":3600,\"Storage\":500}," +
                "\"US_CrystalSmelter#2#\":{\"ID\":\"US_CrystalSmelter\",\"Level\":2,\"MaxLevel\":2,\"Cost\":[200,0,0,0],\"Time\":1,\"Production\":7200,\"Storage\":900}");
            EnterHomeland();
            // The homeland scene's manager (the stand-in's scenes are empty).
            DefenseManager manager = new GameObject("DefenseManager").AddComponent<DefenseManager>();

            // What UI_TouchOnDefense.ToBuild, the build confirmation and StartBuild do.
            Building smelter = CreateBuilding(UnitIDEnum.US_CrystalSmelter);
            smelter.cacheData = new CachedBuilding();
            smelter.DefenseData = manager.GetDefenseData(UnitIDEnum.US_CrystalSmelter);
            // BuildCost is copied into the record, and CostRes takes it from the local asset at
            // once; the assert below runs with no frames between, so no server reply is involved.
            smelter.cacheData.cost = new List<int>(smelter.BuildCost);
            GameMgr.Data.userAsset.CostRes(smelter.cacheData.cost);
            // BuildTime comes from the Time column, which gives the totaltime of 1 asserted below.
            smelter.StartBuild(smelter.BuildTime);
            manager.StartBuild(smelter, false);
            manager.StartProgress(smelter);

            Assert.Equal(400, GameMgr.Data.userAsset.crystal);
            Assert.Equal(DefenseBuildingState.Building, smelter.cacheData.state);
            Assert.Equal(1, smelter.cacheData.totaltime);
            Assert.Same(smelter, manager.progressBuilding);

            // What UI_DB_Progress does once the build time has passed.
            RunFramesUntil(() => UtilTime.Seconds(smelter.cacheData.buildStartAt, UtilTime.Now) >= smelter.cacheData.totaltime);
            // Completion is called by hand, as the progress UI does, once the seconds since
            // buildStartAt reach totaltime (1 s here).
            manager.FinishNormally(smelter);
            smelter.ProgressDone();
            // Half a second of frames lets the finish notice go out and any error come back before
            // the sent list and errors are checked.
            RunFramesFor(0.5);

            Assert.Equal(DefenseBuildingState.Normal, smelter.cacheData.state);
            Assert.False(manager.isProgressing);
            // Only base- commands are compared, so login traffic does not affect the expected
            // order: the add first, then the finish notice.
            Assert.Equal(new[] { "base-add-building", "base-notice-finish-add" }, m_sent.FindAll(c => c.StartsWith("base-")));
            Assert.Empty(m_errors);
        }

        [Fact]
        public void AnUpgradeWaitsForTheCommandCenterAndEndsAtTheNextLevelWithTheServerTold()
        {
            // 300 crystal minus the level-2 cost of 200 leaves the 100 asserted once the upgrade
            // starts.
            m_server.Player.resources[(int)ResourceType.Crystal] = 300;
            AddConfig("BuildingResLevelConfig",
                "\"US_CrystalSmelter#1#\":{\"ID\":\"US_CrystalSmelter\",\"Level\":1,\"MaxLevel\":2,\"Cost\":[100,0,0,0],\"Time\":1,\"Production\":3600,\"Storage\":500}," +
                "\"US_CrystalSmelter#2#\":{\"ID\":\"US_CrystalSmelter\",\"Level\":2,\"MaxLevel\":2,\"Cost\":[200,0,0,0],\"Time\":1,\"Production\":7200,\"Storage\":900,\"BBLevel\":2}," +
                "\"US_CommandCenter#2#\":{\"ID\":\"US_CommandCenter\",\"Level\":2,\"MaxLevel\":2,\"Storages\":[2000,2000,2000,2000]}");
            EnterHomeland();
            DefenseManager manager = new GameObject("DefenseManager").AddComponent<DefenseManager>();
            // Place looks up saved records in the base that the login loaded, so the server's
            // player must already hold a command center and a smelter.
            Building center = Place(manager, UnitIDEnum.US_CommandCenter);
            Building smelter = Place(manager, UnitIDEnum.US_CrystalSmelter);

            // Level 2 of the smelter needs the command center at level 2.
            Assert.False(manager.CheckLevelUpgradeable(smelter));
            // UpgradeDone raises the center locally; no frames run before the next check, so that
            // check passes without a server round trip.
            center.UpgradeDone();
            Assert.True(manager.CheckLevelUpgradeable(smelter));

            // What the cost dialog, UI_DBAlertUpgrade.Upgrade and UI_DB_Progress do.
            smelter.cacheData.cost = new List<int>(smelter.UpgradeCost);
            GameMgr.Data.userAsset.CostRes(smelter.cacheData.cost);
            smelter.StartUpgrade(smelter.UpgradeTime);
            manager.UpgradeBuilding(smelter, false);
            manager.StartProgress(smelter);
            Assert.Equal(100, GameMgr.Data.userAsset.crystal);
            Assert.Equal(DefenseBuildingState.Upgrading, smelter.cacheData.state);

            RunFramesUntil(() => UtilTime.Seconds(smelter.cacheData.buildStartAt, UtilTime.Now) >= smelter.cacheData.totaltime);
            manager.FinishNormally(smelter);
            smelter.ProgressDone();
            RunFramesFor(0.5);

            Assert.Equal(2, smelter.level);
            Assert.Equal(2, smelter.cacheData.level);
            Assert.Equal(DefenseBuildingState.Normal, smelter.cacheData.state);
            // An upgrade sends its own pair of commands: base-upgrade-building, then
            // base-notice-finish-upgrade.
            Assert.Equal(new[] { "base-upgrade-building", "base-notice-finish-upgrade" }, m_sent.FindAll(c => c.StartsWith("base-")));
            Assert.Empty(m_errors);
        }

        [Fact]
        public void ANewBuildingGetsAnIndexThatNoBuildingOfItsTypeHolds()
        {
            // The base's smelters hold indexes 0 and 2 (the one at 1 is gone).
            DateTime now = DateTime.UtcNow;
            m_server.Player.bases[0].buildings.Add(new GameServer.Models.Building { id = (int)UnitIDEnum.US_CrystalSmelter, index = 2, x = 30, y = 20, level = 1, buildStartAt = now, lastCollect = now });
            EnterHomeland();
            DefenseManager manager = new GameObject("DefenseManager").AddComponent<DefenseManager>();
            foreach (CachedBuilding saved in GameMgr.Data.GetBase(SiegeConfig.MainBaseId).buildings.FindAll(b => b.id == UnitIDEnum.US_CrystalSmelter))
            {
                Building placed = CreateBuilding(UnitIDEnum.US_CrystalSmelter);
                placed.cacheData = saved;
                placed.DefenseData = manager.GetDefenseData(placed);
                manager.AddBuilding(placed);
            }

            // What UI_TouchOnDefense.StartBuild does before the server is told.
            Building smelter = CreateBuilding(UnitIDEnum.US_CrystalSmelter);
            smelter.cacheData = new CachedBuilding();
            smelter.DefenseData = manager.GetDefenseData(smelter);
            // AddBuilding assigns the new building's index; no frames run, so the server plays no
            // part in the choice.
            manager.AddBuilding(smelter);

            // With 0 and 2 held, the gap at 1 is not refilled; 2, the count of smelters already
            // held, would clash with the smelter at index 2.
            Assert.Equal(3, smelter.cacheData.index);
        }

        [Fact]
        public void AUnitInTrainingJoinsItsCommanderWhenItsTimeIsUp()
        {
            // Morrison has one Mitrailleur queued to finish three seconds from now, with no
            // trained or default units.
            m_server.Player.teamLeaders.Add(new GameServer.Models.TeamLeader
            {
                id = (int)TeamLeaderID.Morrison,
                level = 1,
                trainedUnits = new List<GameServer.Models.TeamLeaderTrainedUnit>(),
                queuedUnits = new List<GameServer.Models.TeamLeaderQueuedUnit>
                {
                    new GameServer.Models.TeamLeaderQueuedUnit { id = (int)UnitIDEnum.UU_Mitrailleur, trainingFinishAt = DateTime.UtcNow.AddSeconds(3) },
                },
                defaultUnits = new List<GameServer.Models.TeamLeaderDefaultUnit>(),
            });
            EnterHomeland();
            TeamLeaderID finished = TeamLeaderID.Undefine;
            // Subscribed once the manager exists; the 3 s margin leaves room for the login, so the
            // finish event is not missed.
            MilitaryAssignmentMgr.GetInstance().m_allUnitFinishCreatedEvent += leader => finished = leader;
            // The queued unit from the server's leader is already an active training when the
            // homeland is entered.
            Assert.True(MilitaryAssignmentMgr.GetInstance().IsCreatingUnit);

            RunFramesUntil(() => finished != TeamLeaderID.Undefine);
            // The extra frames let TeamLeader.UnitTrainingFinished reach the server and any error
            // come back before the asserts.
            RunFramesFor(0.5);

            Assert.Equal(TeamLeaderID.Morrison, finished);
            Assert.False(MilitaryAssignmentMgr.GetInstance().IsCreatingUnit);
            // The assigned units map a unit id to a count; one finished Mitrailleur gives 1.
            Assert.Equal(1, GameMgr.Data.leaderData.leaders[TeamLeaderID.Morrison].GetCurrentAssignedUnits()[UnitIDEnum.UU_Mitrailleur]);
            Assert.Contains("TeamLeader.UnitTrainingFinished", m_sent);
            Assert.Empty(m_errors);
        }

        [Fact]
        public void ACommanderWithFullExperienceLevelsUpOnceTheAcademyIsHighEnough()
        {
            DateTime now = DateTime.UtcNow;
            m_server.Player.resources[(int)ResourceType.Crystal] = 500;
            // Level 1 with 100 exp is enough to level up once the academy condition is met, as the
            // Success result below shows.
            m_server.Player.teamLeaders.Add(new GameServer.Models.TeamLeader
            {
                id = (int)TeamLeaderID.Morrison,
                level = 1,
                exp = 100,
                trainedUnits = new List<GameServer.Models.TeamLeaderTrainedUnit>(),
                queuedUnits = new List<GameServer.Models.TeamLeaderQueuedUnit>(),
                defaultUnits = new List<GameServer.Models.TeamLeaderDefaultUnit>(),
            });
            m_server.Player.bases[0].buildings.Add(new GameServer.Models.Building { id = (int)UnitIDEnum.US_MilitaryAcademy, x = 30, y = 26, level = 1, buildStartAt = now, lastCollect = now });
            EnterHomeland();
            // The homeland scene's manager, with the academy placed.
            DefenseManager manager = new GameObject("DefenseManager").AddComponent<DefenseManager>();
            Building academy = Place(manager, UnitIDEnum.US_MilitaryAcademy);
            TeamLeaderLevelUpData leader = TeamLeaderLevelUpMgr.GetInstance().GetData(TeamLeaderID.Morrison).m_leaders[TeamLeaderID.Morrison];
            // lack is only an out slot here; its contents are not checked.
            List<valriren.UI.BuyResourceItem> lack;

            // Level 2 needs an academy at level 2: the academy's upgrade ends.
            Assert.Equal(TeamLeaderLevelUpResult.LowMilitaryAcademyLevel, leader.CanLevelUp(out lack));
            academy.UpgradeDone();
            Assert.Equal(TeamLeaderLevelUpResult.Success, leader.CanLevelUp(out lack));
            // Levelling up spends the experience: the level becomes 2 and the current experience
            // 0.
            leader.ManualLevelUp();

            Assert.Equal(2, leader.Level);
            Assert.Equal(0, leader.CurLevelExp);
            // MaxLevel at level 2 means a second level-up is refused.
            Assert.Equal(TeamLeaderLevelUpResult.MaxLevel, leader.CanLevelUp(out lack));
        }

        [Fact]
        public void TheZeppelinTakesItsLevelFromTheBaseAndItsLimitsFromThatLevel()
        {
            DateTime now = DateTime.UtcNow;
            // The server saves the zeppelin at level 2, and CurLevel is read from this saved
            // building.
            m_server.Player.bases[0].buildings.Add(new GameServer.Models.Building { id = (int)UnitIDEnum.US_Zeppelin, x = 30, y = 20, level = 2, buildStartAt = now, lastCollect = now });
            // Each level's row carries the limits. At level 2 the expected values come from the
            // second row: 3 leaders, 2 skills and 15 energy (Storage), against 2, 1 and 10 at
            // level 1.
            AddConfig("BuildingResLevelConfig",
                "\"US_Zeppelin#1#\":{\"ID\":\"US_Zeppelin\",\"Level\":1,\"MaxLevel\":2,\"UnlockTeamLeaderCount\":2,\"UnlockSkillCount\":1,\"Storage\":10}," +
                "\"US_Zeppelin#2#\":{\"ID\":\"US_Zeppelin\",\"Level\":2,\"MaxLevel\":2,\"UnlockTeamLeaderCount\":3,\"UnlockSkillCount\":2,\"Storage\":15}");
            EnterHomeland();

            // No frames run after construction; the values come from data loaded at login and from
            // the reloaded table.
            var zeppelin = new ZeppelinLevelUpData();

            Assert.Equal(2, zeppelin.CurLevel);
            Assert.Equal(3, zeppelin.MaxTeamCount);
            Assert.Equal(2, zeppelin.MaxPlayerSkillCount);
            Assert.Equal(15, zeppelin.InitEnergy);
        }

        [Fact]
        public void ASkillUpgradeFromTheServerEndsAtItsTimeWithTheNextLevel()
        {
            // Started 57 s ago on a 60 s UpTime, so about 3 s remain when the test begins.
            m_server.Player.playerSkills.Add(new GameServer.Models.PlayerSkillInfo
            {
                id = (int)SkillIDEnum.Skill_SubmachineGun,
                level = 1,
                state = (int)PlayerSkillLevelUpState.LevelUp,
                upgradeStartedAt = DateTime.UtcNow.AddSeconds(-57),
            });
            // The Exp of 7 on level 1 is what the player gains when the upgrade finishes, as the
            // exp + 7 assert shows.
            AddConfig("PlayerSkillLevelConfig",
                "\"Skill_SubmachineGun#1#\":{\"ID\":\"Skill_SubmachineGun\",\"Level\":1,\"MaxLevel\":2,\"UpTime\":60,\"Exp\":7}," +
                "\"Skill_SubmachineGun#2#\":{\"ID\":\"Skill_SubmachineGun\",\"Level\":2,\"MaxLevel\":2,\"UpTime\":60,\"Exp\":9}");
            // Two player levels, so that the upgrade's experience counts.
            File.WriteAllText(ConfigPath("UserLevelConfig"),
                "{\"1#\":{\"Level\":1,\"MaxLevel\":2,\"Exp\":100},\"2#\":{\"Level\":2,\"MaxLevel\":2,\"Exp\":100}}");
            EnterHomeland();
            int finishedLevel = 0;
            // The event passes the level reached, so 0 means the upgrade has not finished yet.
            TechLevelUpMgr.GetInstance().m_skillFinishLevelUpEvent += (id, level) => finishedLevel = level;
            PlayerSkillLevelUpInfo skill = TechLevelUpMgr.GetInstance().Data.m_skills[SkillIDEnum.Skill_SubmachineGun];
            // The experience is read before the finish, so the gain can be measured against it.
            int exp = GameMgr.Data.userAsset.Exp;
            Assert.True(skill.LevelUping);
            Assert.Equal(1, skill.CurLevel);
            // Finishing the last seconds now costs one diamond (DiamondConfig: 60 s a diamond).
            Assert.Equal(1, skill.CostDiamond);

            // Waits out the remaining seconds until the manager's timer completes the upgrade.
            RunFramesUntil(() => finishedLevel != 0);
            // Twenty more frames let armory-notice-upgrade-skill go out and be answered; this is a
            // fixed frame count, unlike RunFramesFor's time.
            EngineHost.RunFrames(20);

            Assert.Equal(2, finishedLevel);
            Assert.Equal(2, skill.CurLevel);
            Assert.False(skill.LevelUping);
            // The 7 comes from the row of the level just finished (level 1), not from level 2's 9.
            Assert.Equal(exp + 7, GameMgr.Data.userAsset.Exp);
            Assert.Contains("armory-notice-upgrade-skill", m_sent);
            Assert.Empty(m_errors);
        }
    }
}
