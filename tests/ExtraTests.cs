using Analytics;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Game.Players.States;
using DeadlyRun.UI.Windows.Leaderbords;
using PlayFab;
using Object = UnityEngine.Object;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The leaderboard, analytics, cheats and tuning, from the first scene.
    /// </summary>
    public class ExtraTests : GameTest
    {
        /// <summary>
        /// Twelve rivals get 100 to 1200 experience and the player 150. By experience that gives
        /// Rival12 first down to Rival2 eleventh, the player twelfth and Rival1 thirteenth. So the
        /// top ten runs Rival12 to Rival3, and the neighbour list holds the three above the player
        /// and the only one below.
        /// </summary>
        [Fact]
        public void TheLeaderboardShowsTheTopTenAndThisPlayersNeighboursByExperience()
        {
            StartMenu();
            for (int i = 1; i <= 12; i++)
            {
                string id = PlayFabTitle.CreatePlayer("Rival" + i).PlayFabId;
                PlayFabTitle.SetStatistic(id, "Experience", 100 * i);
                PlayFabTitle.SetUserData(id, UserLevel.EXP, (100 * i).ToString());
            }
            Profile.Level.AddExp(150, CurrencyItemType.Cheat);
            EngineLoop.Step(5);

            Do("click LeaderboardsButton");
            Reach("LeaderboardModalWindowState", 1);
            Assert.NotNull(Object.FindObjectOfType<LeaderboardWindow>());
            // The player's highlighted line ends in </color>, so its presence shows the lists were
            // written to the log.
            Assert.True(EngineLoop.RunUntil(() => Log.ToString().Contains("</color>"), 10));

            var model = LeaderboardModel.Instance;
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => "Rival" + i), model.Top.Select(user => user.DisplayName));
            // 8 is Rival4's place counted from zero, while the log counts from one and prints the
            // player as 12.
            Assert.Equal(8, model.NeighborsStartPosition);
            Assert.Equal(new[] { "Rival4", "Rival3", "Rival2", "New Player", "Rival1" }, model.Neighbors.Select(user => user.DisplayName));
            Assert.True(model.Neighbors[3].IsMe);
            Assert.Contains("1\t Rival12 (1200)", Log.ToString());
            Assert.Contains("<color=green>12\t New Player (150)</color>", Log.ToString());

            Do("click BackButton(Clone)");
            Reach("DefaultModalWindowState", 1);
            // 2150 beats Rival12's 1200, so the player tops the board and no neighbour list is
            // kept.
            Profile.Level.AddExp(2000, CurrencyItemType.Cheat);
            EngineLoop.Step(5);
            Do("click LeaderboardsButton");
            Assert.True(EngineLoop.RunUntil(() => Log.ToString().Contains("<color=green>1\t New Player (2150)"), 10));
            Assert.Null(model.Neighbors);
        }

        private static PlayerController Me => GameSceneController.Instance.LocalPlayer;

        /// <summary>
        /// A local race against bots, as the side menu's Race and the weapon roll's Next start it.
        /// </summary>
        private static void StartLocalRace()
        {
            StartPastRaceTutorial();
            Assert.True(EngineLoop.RunUntil(() => MenuFlowController.Instance != null, 30));
            MenuSceneController.Instance.IsLocalGameMode = true;
            MenuSceneController.Instance.SelectGameMode(new DeadlyRun.Game.RaceMode());
            // TryToStartRace must report success. The null-conditional chain in the wait covers
            // the frames before the game scene and its local player exist.
            Assert.True(MenuFlowController.Instance.TryToStartRace());
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer?.CurrentState?.StateType == StateType.RunState, 30));
        }

        /// <summary>
        /// The six expected prefixes must appear in this order among the GameAnalytics lines, and
        /// other events may come between them.
        /// </summary>
        [Fact]
        public void ARacesAnalyticsEventsReachTheLog()
        {
            StartLocalRace();
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.FinishState, 90));
            EngineLoop.Step(5);
            string level = GameSceneController.Instance.LoadedLevel, place = GameSceneController.Instance.Race.UserFinishPlace.ToString();
            // 16 is the length of the "[GameAnalytics] " prefix, so each kept line is the event
            // text after it.
            var events = Log.ToString().Split('\n').Where(line => line.StartsWith("[GameAnalytics] ")).Select(line => line.Substring(16)).ToList();
            string[] expected =
            {
                "progression Start Multi:" + level, "design progress:raceStart:race1", "design bot:count:multi = 3",
                "progression Complete Multi:" + level + " score ", "design race:fplace:" + level + ":", "design progress:racePlace:race1 = " + place,
            };
            int at = 0;
            foreach (string prefix in expected)
            {
                // Each search starts at the previous match, so an event found only before the
                // earlier one fails the test. The failure message lists every event.
                at = events.FindIndex(at, line => line.StartsWith(prefix));
                Assert.True(at >= 0, prefix + " missing in\n" + string.Join("\n", events));
            }
            Assert.DoesNotContain(events, line => line.EndsWith("NaN"));
        }

        private static int Riches(CurrencyType type) => Profile.Wallet.GetAmount(type);

        /// <summary>
        /// Two AddKey and one RemoveKey leave one key more. The other cheats are expected to add a
        /// ticket, 100 experience, 1000 coins and 100 teeth. UnblockAllClothes must leave no closed
        /// clothes of either kind.
        /// </summary>
        [Fact]
        public void EachCheatOfTheHiddenPanelActsOnTheProfile()
        {
            StartMenu();
            Do("click ParamsSwitcher");
            EngineLoop.Step();
            int keys = Profile.Inventory.Keys, tickets = Profile.Inventory.Tickets, exp = Profile.Level.ExpInfo.ExpValue;
            int coins = Riches(CurrencyType.CoinZ), teeth = Riches(CurrencyType.Teeth);

            Do("click AddKey");
            Do("click AddKey");
            Do("click RemoveKey");
            Do("click AddTicket");
            Do("click AddExp");
            Do("click AddCoins");
            Do("click AddTeeth");
            Do("click UnblockAllClothes");
            Assert.Equal((keys + 1, tickets + 1, exp + 100, coins + 1000, teeth + 100), (Profile.Inventory.Keys, Profile.Inventory.Tickets,
                Profile.Level.ExpInfo.ExpValue, Riches(CurrencyType.CoinZ), Riches(CurrencyType.Teeth)));
            Assert.Empty(Profile.Inventory.GetRandomClosedClothes(1000, false).Concat(Profile.Inventory.GetRandomClosedClothes(1000, true)));
            Do("click RemoveTicket");
            Assert.Equal(tickets, Profile.Inventory.Tickets);

            Do("click ResetDailyReward");
            Do("click CompleteUITutorial");
            // ResetDailyReward with CompleteUITutorial leaves the menu scene and returns through
            // the daily rewards state. RenewUITutorial then reloads the menu with the customise
            // tutorial open again.
            Assert.True(EngineLoop.RunUntil(() => MenuSceneController.Instance == null, 5));
            Assert.True(EngineLoop.RunUntil(() => In("DailyRewardsState"), 30));
            Assert.True(Profile.Tutorial.IsCustomizeTutorialComplete);

            Do("click ParamsSwitcher");
            Do("click RenewUITutorial");
            Assert.True(EngineLoop.RunUntil(() => MenuSceneController.Instance == null, 5));
            Assert.True(EngineLoop.RunUntil(() => MenuSceneController.Instance != null, 30));
            Assert.False(Profile.Tutorial.IsCustomizeTutorialComplete);
        }

        [Fact]
        public void ResetProfileStartsANewAccountAndTheTutorialCheatLoadsTheLastTutorialLevel()
        {
            StartMenu();
            string username = Profile.Data.Username;
            Do("click ParamsSwitcher");
            Do("click Tutorial");
            Assert.True(EngineLoop.RunUntil(() => Log.ToString().Contains("Scene loaded: Level0-d"), 10));

            Do("click ResetProfile");
            // A new account shows as a different username once the menu is back, and it starts
            // with no experience.
            Assert.True(EngineLoop.RunUntil(() => Profile.Data != null && Profile.Data.Username != username && MenuSceneController.Instance != null, 30));
            Assert.Equal(0, Profile.Level.ExpInfo.ExpValue);
        }

        [Fact]
        public void TheTuningSlidersChangeTheRunningPlayersParametersAndAreKept()
        {
            StartLocalRace();
            float speed = Me.Values.Get(PlayerParam.Speed);
            Do("click ParamsSwitcher");
            EngineLoop.Step();
            // The slider is found by its ParameterSlider's object name, and it starts at the
            // player's base speed.
            var slider = Object.FindObjectsOfType<ParameterSlider>().Single(s => s.name == "Speed").GetComponent<Slider>();
            Assert.Equal(Me.Values.GetBase(PlayerParam.Speed), slider.value);

            // The invariant culture keeps the decimal point a dot on any machine. The 3 in the
            // check below is the number of decimal places compared.
            Do("slide Speed " + (2 * slider.value).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(2 * speed, Me.Values.Get(PlayerParam.Speed), 3);

            // After a restart of the engine and the first scene, the basic speed in the run-time
            // config is still double the configured one, so the tuning was kept.
            ResetEngine();
            LoadScene(AppController.FirstScene);
            Assert.Equal(2 * AppConfig.GameConfig.BasicPlayerRunSpeed, RunTimeConfig.Instance.GetBasic(PlayerParam.Speed), 3);
        }
    }
}
