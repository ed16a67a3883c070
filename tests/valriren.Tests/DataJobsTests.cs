using System;
using System.IO;
using System.Reflection;
using System.Text;
using Loginito;
using PathologicalGames;
using UnityEngine;
using Xunit;
using ZenneRex.DataManager;
using ZenneRex.EasyJson;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The data jobs: save files, cloud save, settings and language, achievements, assets and
    /// pooling and the shop, each through the game's own classes after the start (GameMgr on the
    /// start scene, the repository's Resources).
    /// The DataManager and VerConfig keep their folders in statics from their first use, as
    /// Unity's persistentDataPath never changes while the game runs: the tests use the paths
    /// that the game gives.
    /// </summary>
    [Collection("Engine")]
    public class DataJobsTests : IDisposable
    {
        private readonly string m_folder = NewFolder("datajobs");
        private readonly string m_resources;

        public DataJobsTests()
        {
            m_resources = CopyResources(m_folder);
            Start();
            Directory.CreateDirectory(DataManager.LocalDataPath);
            Directory.CreateDirectory(DataManager.TemporaryDataPath);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// What a start of the program does: the engine on the folders, the start scene, GameMgr.
        /// </summary>
        private void Start()
        {
            StartEngine(m_folder);
            GameMgr.Init();
        }

        /// <summary>
        /// A level's best result as LevelManager keeps it after a win: a settlement of rank 2.
        /// </summary>
        private static LevelHistoryRecords SaveRecord(string levelId)
        {
            var records = new LevelHistoryRecords();
            records.Init();
            var record = new LevelHistoryRecord();
            var settlement = EasyJson.ToObject<LevelSettlement>("{\"RankIndex\":2,\"Award\":{\"Diamond\":7}}");
            record.Refresh(settlement);
            records.SetRecord(levelId, record);
            records.Save();
            return records;
        }

        [Fact]
        public void SavedFilesReadBackAndTheEncryptedOneIsNotPlainText()
        {
            DataManager.DeleteLocalFile("LevelHistoryRecord.dat");
            DataManager.Unregister(SaveRecord("101"));
            // The plain save that HomelandSys and BattleSys write on leaving.
            GameMgr.Data.playerSkillData.SetSkillActive(SkillIDEnum.Skill_SubmachineGun, true);
            GlobalData.Save(GameMgr.Data);
            try
            {
                Start();
                var reloaded = new LevelHistoryRecords();
                reloaded.Init();
                DataManager.Unregister(reloaded);

                Assert.Equal(2, reloaded.GetRecord("101").Rank);
                Assert.Equal(7, reloaded.GetRecord("101").Award["Diamond"]);
                Assert.Equal(1, GameMgr.Data.playerSkillData.GetSkillLevel(SkillIDEnum.Skill_SubmachineGun));
                string encrypted = Encoding.UTF8.GetString(File.ReadAllBytes(DataManager.LocalDataPath + "LevelHistoryRecord.dat"));
                Assert.DoesNotContain("Diamond", encrypted);
                Assert.Contains("m_playerSkillLevel", File.ReadAllText(DataManager.LocalDataPath + "GlobalDataConfig.dat"));
            }
            finally
            {
                DataManager.DeleteLocalFile("GlobalDataConfig.dat");
            }
        }

        [Fact]
        public void AChangedEncryptedFileIsRefused()
        {
            DataManager.DeleteLocalFile("LevelHistoryRecord.dat");
            DataManager.Unregister(SaveRecord("101"));
            string file = DataManager.LocalDataPath + "LevelHistoryRecord.dat";
            byte[] bytes = File.ReadAllBytes(file);
            bytes[6] ^= 0x01;
            File.WriteAllBytes(file, bytes);

            var reloaded = new LevelHistoryRecords();
            reloaded.Init();
            DataManager.Unregister(reloaded);

            Assert.Null(reloaded.GetRecord("101"));
        }

        /// <summary>
        /// The cloud-save object as the start scene holds it, with its inspector fields, made
        /// before GameMgr, whose LoginSys then clears the scene to load the main menu, and after
        /// the account sign-in that GameMgr.Login makes first.
        /// </summary>
        private CloudDataService SignedInCloud()
        {
            StartEngine(m_folder);
            var cloud = new GameObject("CloudDataService").AddComponent<CloudDataService>();
            cloud.cognitoIdentityPoolId = "us-east-1:pool";
            cloud.s3Bucket = "valriren-saves";
            cloud.s3Prefix = "users";
            GameMgr.Init();
            LoginitoAPI.LoginWithDevice(LoginWithDeviceRequest.Default, response => { }, error => { });
            return cloud;
        }

        private static bool Download(CloudDataService cloud)
        {
            bool? downloaded = null;
            cloud.DownloadAsync((success, message) => downloaded = success);
            RunFramesUntil(() => downloaded != null);
            return downloaded.Value;
        }

        [Fact]
        public void CloudSaveBringsTheDataBackAfterAWipe()
        {
            DataManager.DeleteLocalFile("LevelHistoryRecord.dat");
            LevelHistoryRecords records = SaveRecord("101");
            CloudDataService cloud = SignedInCloud();
            try
            {
                bool? infoDone = null;
                cloud.GetInfoAsync((success, message) => infoDone = success);
                RunFramesUntil(() => infoDone != null);
                bool? uploaded = null;
                cloud.UploadAsync((success, message) => uploaded = success);
                RunFramesUntil(() => uploaded != null);
                Assert.True(infoDone);
                Assert.True(uploaded);

                DataManager.DeleteAllLocalFile();
                DataManager.Reload();
                Assert.Null(records.GetRecord("101"));

                Assert.True(Download(cloud));
                Assert.Equal(2, records.GetRecord("101").Rank);
            }
            finally
            {
                DataManager.Unregister(records);
            }
        }

        [Fact]
        public void ADownloadWithNothingInTheCloudKeepsTheLocalData()
        {
            DataManager.DeleteLocalFile("LevelHistoryRecord.dat");
            LevelHistoryRecords records = SaveRecord("101");
            try
            {
                Assert.False(Download(SignedInCloud()));

                DataManager.Reload();
                Assert.Equal(2, records.GetRecord("101").Rank);
            }
            finally
            {
                DataManager.Unregister(records);
            }
        }

        [Fact]
        public void TheChosenLanguageHoldsAfterARestart()
        {
            // What UI_Settings.OnChinese does when the Chinese toggle is turned on (the panel is a
            // prefab, which nothing loads here).
            SiegePrefs.SetLanguage(SiegeConfig.LanguageName_CHS);
            // A new process starts with I2's default.
            I2.Loc.LocalizationManager.CurrentLanguage = string.Empty;

            Start();

            Assert.Equal(SiegeConfig.LanguageName_CHS, UtilLocalization.GetCurrentLanguage());
        }

        private static UIToggle Toggle(string name, Transform parent)
        {
            var toggle = new GameObject(name).AddComponent<UIToggle>();
            toggle.transform.parent = parent;
            new GameObject("sharp").transform.parent = toggle.transform;
            return toggle;
        }

        [Fact]
        public void TheSettingsPanelReopenedAfterACloseShowsTheSavedValues()
        {
            // The start's frames first (its level change would destroy the panel). The panel's
            // prefab (UI/SettingUI35) with the parts that its fields and Init name; nothing loads
            // prefabs here, so it is made the kept instance that Show reuses.
            EngineHost.RunFrames(3);
            var panel = new GameObject("SettingUI35").AddComponent<UI_Settings>();
            panel.m_soundToggle = Toggle("sound", panel.transform);
            panel.m_musicToggle = Toggle("music", panel.transform);
            panel.m_hpToggle = Toggle("hp", panel.transform);
            panel.m_MainView = new GameObject("main");
            panel.m_LanguageView = new GameObject("language");
            Toggle("zh", panel.m_LanguageView.transform);
            Toggle("en", panel.m_LanguageView.transform);
            panel.languageNames = new[] { new GameObject("zh").AddComponent<UILabel>(), new GameObject("en").AddComponent<UILabel>() };
            typeof(UI_Settings).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, panel);
            bool sound = SiegePrefs.IsSoundOn;
            UI_Settings.Show(null);
            EngineHost.RunFrames(1);

            // The player flips the sound toggle, then closes the panel, which reverts the change.
            panel.m_soundToggle.value = !sound;
            panel.OnClose();
            UI_Settings.Show(null);

            Assert.Equal(sound, SiegePrefs.IsSoundOn);
            Assert.Equal(sound, panel.m_soundToggle.value);
        }

        [Fact]
        public void AnAchievementProgressesAndCompletesOnSkillUseAndStaysCompleted()
        {
            DataManager.DeleteLocalFile("AchievementData.dat");
            AchievementManager manager = GlobalManager.Instance.AchievementManager;
            DataManager.Unregister(manager);
            AchievementItem item = manager.NotCompletedAchievement["Battle"][0];
            LevelSummaryStat stat = LevelManager.Instance.SummaryStat;
            stat.Clear();

            // A player skill cast in a battle (UI_SkillBtn), the win (LevelManager.LevelComplete)
            // and the summary that notifies (UI_SummaryAchievItem).
            stat.SampleSkillData(SkillIDEnum.Skill_SubmachineGun, 1, 10);
            manager.Process();
            manager.NotifyAndReward();
            Assert.Equal(1, item.Phase);
            Assert.False(item.Completed);
            stat.SampleSkillData(SkillIDEnum.Skill_SubmachineGun, 1, 10);
            manager.Process();
            manager.NotifyAndReward();
            stat.Clear();

            Assert.True(item.Completed);
            Assert.Equal(30, GlobalManager.Instance.UserProfile.GetValue(UserProfile.ACHIEVEMENT_POINT));
            Start();
            AchievementManager restarted = GlobalManager.Instance.AchievementManager;
            DataManager.Unregister(restarted);
            Assert.Equal(1, restarted.CompletedCount);
        }

        [Fact]
        public void AnAchievementReachedInTwoBattlesBeforeTheSummaryCountsOnce()
        {
            DataManager.DeleteLocalFile("AchievementData.dat");
            AchievementManager manager = GlobalManager.Instance.AchievementManager;
            DataManager.Unregister(manager);
            LevelSummaryStat stat = LevelManager.Instance.SummaryStat;
            stat.Clear();

            // Two wins, each reaching a phase, before a summary notifies.
            stat.SampleSkillData(SkillIDEnum.Skill_SubmachineGun, 1, 10);
            manager.Process();
            stat.SampleSkillData(SkillIDEnum.Skill_SubmachineGun, 1, 10);
            manager.Process();
            stat.Clear();
            manager.NotifyAndReward();

            Assert.Equal(1, manager.CompletedCount);
        }

        [Fact]
        public void AnAchievementLimitedToOtherLevelsIsNotQueuedForTheSummary()
        {
            string config = Path.Combine(m_resources, "Config", "AchievementConfig.json");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"Accumulate\"", "\"LevelLimit\": [\"elsewhere\"], \"Accumulate\""));
            DataManager.DeleteLocalFile("AchievementData.dat");
            Start();
            AchievementManager manager = GlobalManager.Instance.AchievementManager;
            DataManager.Unregister(manager);

            manager.Process();

            Assert.Empty(manager.NotNotifiedAchievement);
        }

        [Fact]
        public void TextComesFromTheDownloadedFolderWhenTheIndexNamesIt()
        {
            string index = VerConfig.LocalResIndex;
            string savedIndex = File.Exists(index) ? File.ReadAllText(index) : null;
            Directory.CreateDirectory(VerConfig.PersistentDataPath);
            Directory.CreateDirectory(Path.GetDirectoryName(index));
            string downloaded = Path.Combine(VerConfig.PersistentDataPath, "Switch.txt");
            File.WriteAllText(downloaded, "0:0:0:0");
            File.WriteAllText(index, "Switch.txt:hash:0:hash\n");
            try
            {
                // What CheckFlow and CompleteFlow do with the index after an update.
                GameMgr.Assets.ReadLocalResIndex();
                GameMgr.Assets.FormatResIndex();

                Assert.Equal("0:0:0:0", AssetsMgr.Load<AssetText>("Switch").text);
                Assert.Equal(File.ReadAllText(Path.Combine(m_resources, "Config", "GlobalConfig.json")),
                    AssetsMgr.Load<AssetText>("Config/GlobalConfig").text);
            }
            finally
            {
                File.Delete(downloaded);
                if (savedIndex == null)
                {
                    File.Delete(index);
                }
                else
                {
                    File.WriteAllText(index, savedIndex);
                }
            }
        }

        [Fact]
        public void APooledInstanceIsReusedAfterItsDespawn()
        {
            // The start's frames first (its level change would destroy the pool). A "Common" pool
            // in the scene, which PoolToolManager takes before it would load the Game/Pool_Common
            // prefab (nothing loads prefabs here), its object named as PoolToolManager names the
            // prefab's copy; then the level's pool manager as BaseLevelController creates it.
            EngineHost.RunFrames(3);
            new GameObject("Common").AddComponent<SpawnPool>().name = "Pool_Common";
            LevelSingleton<PoolToolManager>.CreateInstance();
            var prefab = new GameObject("Bullet");

            GameObject first = prefab.InstantiateWithPool();
            first.DestroyWithPool();
            // A second despawn of the same object only hides it.
            first.DestroyWithPool();
            EngineHost.RunFrames(1);
            Assert.False(first.activeSelf);
            GameObject second = prefab.InstantiateWithPool();

            Assert.Same(first, second);
            Assert.True(second.activeSelf);
        }

        [Fact]
        public void AnUnpaidDiamondPurchaseGrantsNothing()
        {
            // The store is unpaid (SelvaNex.PurchasesPaid stays false): the billing answers unpaid
            // and the press must not add diamonds.
            int diamonds = GameMgr.Data.userAsset.Diamond;
            var button = new GameObject("BuyDiamonds").AddComponent<UI_BuyDiamonds>();
            string answer = null;
            Application.LogCallback log = (message, stack, type) => answer = message.StartsWith("buyProduct") ? message : answer;
            Application.logMessageReceived += log;

            button.OnBuyDiamonds();
            RunFramesUntil(() => answer != null);
            Application.logMessageReceived -= log;

            Assert.Equal("buyProduct not paid: The payment was not made", answer);
            Assert.Equal(diamonds, GameMgr.Data.userAsset.Diamond);
        }
    }
}
