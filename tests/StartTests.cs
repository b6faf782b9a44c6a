/*
 * Runs the game from its first scene until the scene registered as MainMenu reports that it has
 * loaded. It then checks the profile and the server-side user data produced by registration,
 * saving, migration of old local saves, the version check, a lost connection and a second device.
 * Every test starts from Prepare. Tests that need a second launch call Restart, which resets the
 * engine and repeats Prepare, so the data folder carries over while the menu flag and the static
 * registration flag start cleared. StartGame is the usual entry point, and its boolean result is
 * what most tests assert.
 */
using System.Reflection;
using Analytics;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Core.Players.Data;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Quests;
using DeadlyRun.Tutorial;
using PlayFab;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The start, saves and lost connection from the first scene, through
    /// LoadingSceneController and Profile.Load on the PlayFab stand-in. MainMenu is stood in for by
    /// an empty scene.
    /// </summary>
    public class StartTests : GameTest
    {
        /// <summary>
        /// Set only by the callback registered for "MainMenu". StartGame and the reconnect test
        /// poll it to know that loading reached the menu.
        /// </summary>
        private bool menuLoaded;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins with a fresh flag and a
        /// fresh registration.
        /// </summary>
        public StartTests()
        {
            Prepare();
        }

        /// <summary>
        /// A new start on the same data folder. The game keeps PlayFabUidManager's flag for its
        /// process: a new process starts without it.
        /// </summary>
        private new void Restart()
        {
            // Prepare runs after the reset so that the menu callback and the cleared flag belong
            // to the restarted engine.
            ResetEngine();
            Prepare();
        }

        private void Prepare()
        {
            menuLoaded = false;
            // Loading MainMenu does nothing here except set the flag, which is what ends
            // StartGame's wait.
            SceneCatalog.Register("MainMenu", () => menuLoaded = true);
            // Clears the private static field "registred" through reflection. Without this, a
            // second start inside the same test process would still see the flag set by the first.
            typeof(PlayFabUidManager).GetField("registred", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        private bool StartGame()
        {
            LoadScene(AppController.FirstScene);
            // Returns false when 30 seconds of engine time pass without the menu loading. The
            // obsolete-version test relies on that false.
            return EngineLoop.RunUntil(() => menuLoaded, 30);
        }

        [Fact]
        public void NewPlayerIsRegisteredWithTheStartPackAndReachesTheMenu()
        {
            Assert.True(StartGame());

            // The first account registered on an empty server gets number 1. The interrupted-start
            // test expects the next registration to get number 2.
            Assert.Equal("deadlyrun000001", Profile.Data.Username);
            Assert.Equal("New Player", PlayFabTitle.GetUserData(PlayFabManager.Instance.PlayFabId, PlayerData.DISPLAY_NAME));
            // The start pack gives 500 CoinZ, 20 Teeth and the Tobasco weapon.
            Assert.Equal(500, Profile.Wallet.GetAmount(CurrencyType.CoinZ));
            Assert.Equal(20, Profile.Wallet.GetAmount(CurrencyType.Teeth));
            Assert.Contains(PlayerItemType.Tobasco, Profile.Inventory.Weapons);
            // The A/B dimension stored on the server must equal the profile's value in string
            // form.
            Assert.Equal(PlayFabTitle.GetUserData(PlayFabManager.Instance.PlayFabId, PlayerData.AB_CUSTOM_DIMENSION), Profile.Data.ABCustomDimension.ToString());
        }

        [Fact]
        public void SecondStartLogsInToTheSameAccountAndFindsEveryPartSaved()
        {
            Assert.True(StartGame());
            string playFabId = PlayFabManager.Instance.PlayFabId;
            // Touches every saved part of the profile (wallet, level, keys, weapons, clothes,
            // costume, tutorial, display name) so the second start can check each one.
            Profile.Wallet.AddCurrency(CurrencyType.CoinZ, 150, CurrencyItemType.Race);
            Profile.Level.AddExp(300, CurrencyItemType.Race);
            Profile.Inventory.AddKeys(2, CurrencyItemType.Race);
            Profile.Inventory.UnblockWeapon(PlayerItemType.Ufo);
            Profile.Inventory.PurchaseCloth(Profile.Inventory.GetClothById(2));
            Profile.Costume.Wear(new[] { 2 });
            Profile.Costume.SaveCostume();
            Profile.Tutorial.CompleteZombieCreation();
            Profile.Data.UpdateDiplayName("Grave Gus");
            // Gives the pending saves ten frames to go out before Restart drops the engine.
            EngineLoop.Step(10);

            Restart();
            Assert.True(StartGame());

            Assert.Equal(playFabId, PlayFabManager.Instance.PlayFabId);
            // 500 from the start pack plus the 150 added above.
            Assert.Equal(650, Profile.Wallet.GetAmount(CurrencyType.CoinZ));
            Assert.Equal(300, Profile.Level.ExpInfo.ExpValue);
            // 300 experience is enough to reach level 2.
            Assert.Equal(2, Profile.Level.Level);
            Assert.Equal(2, Profile.Inventory.Keys);
            Assert.Contains(PlayerItemType.Ufo, Profile.Inventory.Weapons);
            Assert.True(Profile.Inventory.GetClothById(2).IsPurchased);
            // The hat slot keeps cloth 2, which was bought, worn and saved before the restart.
            Assert.Equal(2, Profile.Costume.GetWearedCloth(ClothType.Hat));
            Assert.True(Profile.Tutorial.ZombieCreated);
            Assert.Equal("Grave Gus", Profile.Data.DisplayName);
        }

        [Fact]
        public void FirstStartInterruptedBeforeTheSavesLoadedRegistersAgain()
        {
            Assert.True(StartGame());
            string first = PlayFabManager.Instance.PlayFabId;
            // Removing this key makes the next start treat account creation as unfinished. It
            // therefore registers a new account instead of logging into the first one.
            PlayerPrefs.DeleteKey("AccountCreatedSuccess");

            Restart();
            Assert.True(StartGame());

            Assert.NotEqual(first, PlayFabManager.Instance.PlayFabId);
            Assert.Equal("deadlyrun000002", Profile.Data.Username);
        }

        [Fact]
        public void OldLocalSavesMigrateIntoTheNewAccount()
        {
            // Created directly so the old local save format can be written before any account
            // exists.
            Create<SaveController>();
            SaveController.Save(new PlayerDataSave("Old Zombie", false, 0u, 1, null, SystemLanguage.English, 3, "-"));
            SaveController.Save(new WalletSave(new Dictionary<CurrencyType, int> { { CurrencyType.CoinZ, 1200 }, { CurrencyType.Teeth, 35 } }));
            SaveController.Save(new ExpSave(800, true, 0));
            SaveController.Save(new InventorySave(new List<ClothModel> { new ClothModel(1, ClothType.Hat, 0, false, true, true) }, new List<ClothModel>(),
                new List<PlayerItemType> { PlayerItemType.Tobasco, PlayerItemType.Missile }, new BoostersChest(8), null, 4, 2));
            SaveController.Save(new TutorialSave { ZombieCreated = true, TutorialCompleted = true });
            SaveController.Save(new CostumeSave(new Dictionary<ClothType, int> { { ClothType.Hat, 1 } }, 1, 2, 0));
            SaveController.Save(new PlayerQuestsSave(new List<Quest> { new UseNDifferentWeapons(0) }, new List<Quest>(), 0, System.DateTime.MinValue));
            // One frame so that the saves are written before the restart.
            EngineLoop.Step();

            Restart();
            Assert.True(StartGame());

            Assert.Equal("Old Zombie", Profile.Data.DisplayName);
            Assert.Equal(1200, Profile.Wallet.GetAmount(CurrencyType.CoinZ));
            Assert.Equal(35, Profile.Wallet.GetAmount(CurrencyType.Teeth));
            // Experience is read back from the server's user data as the string "800", which shows
            // that migration uploaded it.
            Assert.Equal("800", PlayFabTitle.GetUserData(PlayFabManager.Instance.PlayFabId, UserLevel.EXP));
            Assert.Equal(4, Profile.Inventory.Keys);
            Assert.Contains(PlayerItemType.Missile, Profile.Inventory.Weapons);
            Assert.True(Profile.Tutorial.ZombieCreated);
            Assert.Equal(1, Profile.Costume.GetWearedCloth(ClothType.Hat));

            // The old save's quest saves its progress, and the quests given on the way count each completion once: claimed once, none is left.
            Host.Scenes.Register();
            LoadScene("MainMenu");
            Assert.True(EngineLoop.RunUntil(() => MenuFlowController.Instance?.MenuStateMachine != null, 10));
            // A Lego use counts toward the migrated UseNDifferentWeapons quest. After a few
            // frames, the stored quest JSON shows a counter of 1.
            Profile.Quests.AddWeaponUsage(PlayerItemType.Lego);
            EngineLoop.Step(5);
            Assert.Contains("\"counter\":1", PlayFabTitle.GetUserData(PlayFabManager.Instance.PlayFabId, PlayerQuests.QUESTS));
            // 200 jumps, jerks and first-place finishes plus a long move, enough to complete the
            // quests handed out along the way.
            for (int i = 0; i < 200; i++)
            {
                Profile.Quests.Jump();
                Profile.Quests.UseJerk();
                Profile.Quests.FinishRace(1);
            }
            Profile.Quests.Move(new Vector3(2000, 0));
            var completed = Profile.Quests.GetAllQuests().Where(quest => quest.IsCompleted).ToList();
            Assert.NotEmpty(completed);
            // Each completed quest is claimed exactly once. The assert that follows shows that no
            // quest is left unrewarded afterwards.
            completed.ForEach(quest => Profile.Quests.GetRewardFor(quest));
            Assert.False(Profile.Quests.HasNotRewardedQuests);
        }

        [Fact]
        public void AnObsoleteVersionShowsTheUpdateWindowAndLoadingStops()
        {
            string minimum = PlayFabTitle.MinimumVersion;
            // "99.0" is meant to sit above the running version. The finally block restores the old
            // value even if an assert fails.
            PlayFabTitle.MinimumVersion = "99.0";
            try
            {
                // Loading stops before the menu, so the 30-second wait returns false and the
                // window named "Absolete" stays in the scene.
                Assert.False(StartGame());
                Assert.NotNull(GameObject.Find("Absolete"));
            }
            finally
            {
                PlayFabTitle.MinimumVersion = minimum;
            }
        }

        [Fact]
        public void WithoutInternetTheWindowShowsAndReconnectingLoadsTheGame()
        {
            // Connection is cut before the first scene loads, so login never succeeds and the
            // no-internet window appears.
            Do("net off");
            LoadScene(AppController.FirstScene);
            EngineLoop.RunFor(3);

            Assert.NotNull(GameObject.Find("NoInternetConnection"));
            Assert.False(PlayFabManager.Instance.LoggedIn);

            Do("net on");
            // Reconnecting triggers a soft reset, detected through the log.
            Assert.True(EngineLoop.RunUntil(() => Log.ToString().Contains("Soft reset"), 30));
            // Dropping the connection again during the reset brings the window back. The second
            // reconnect then reaches the menu.
            Do("net off");
            EngineLoop.RunFor(3);
            Assert.NotNull(GameObject.Find("NoInternetConnection"));
            Do("net on");
            Assert.True(EngineLoop.RunUntil(() => menuLoaded, 30));
            Assert.True(PlayFabManager.Instance.LoggedIn);
            // Exactly two soft resets, one for each reconnect.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Log.ToString(), "Soft reset").Count);
        }

        /// <summary>
        /// A new player's first start plays the tutorial race (LevelScene); the next one reaches MainMenu.
        /// </summary>
        [Fact]
        public void AnotherDeviceOnTheSameAccountStopsThisOne()
        {
            Host.Scenes.Register();
            // A new player's first start goes into the tutorial race, so the wait is for
            // GameSceneController rather than the menu.
            Start();
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance != null, 30));
            // A ping from another device on the same PlayFabId shows the "AnotherDevice" window
            // within six seconds.
            PlayFabTitle.Ping(PlayFabManager.Instance.PlayFabId, "another-device");
            EngineLoop.RunFor(6);
            Assert.NotNull(GameObject.Find("AnotherDevice"));

            // Completes and saves the tutorial steps so that RestartToMenu reaches the menu. The
            // same ping is then checked there.
            Profile.Tutorial.CompleteZombieCreation();
            Profile.Tutorial.CompleteUITutorial();
            EngineLoop.Step(5);
            RestartToMenu();
            PlayFabTitle.Ping(PlayFabManager.Instance.PlayFabId, "another-device");
            EngineLoop.RunFor(6);
            Assert.NotNull(GameObject.Find("AnotherDevice"));
        }
    }
}
