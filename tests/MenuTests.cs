/*
 * Drives the main menu's Animator-based flow from a prepared profile. StartAs restarts the game
 * with chosen tutorial steps and daily-reward date, then each test waits for or checks named
 * states with Reach and In and acts through Do clicks, key presses and typing. Tests that change
 * settings, names or rewards call Restart afterwards to prove the change was saved to the profile
 * and survives a fresh start. Riches folds every currency, keys, tickets and experience into one
 * number, so a reward can be checked without knowing what it pays in.
 */
using System;
using System.Globalization;
using DeadlyRun.Game.Players.Wallet;
using PlayFab;
using TutorialState = DeadlyRun.Tutorial.PlayerTutorial.TutorialState;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The menu flow, creating the zombie, daily rewards, level up, and settings and
    /// language: from the first scene into MainMenu, whose Animator runs the menu graph.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Reads through the live MenuSceneController singleton, so using it while no menu scene is
        /// loaded throws.
        /// </summary>
        private static Animator Menu => MenuSceneController.Instance.MenuAnimator;

        /// <summary>
        /// A player who started once before (up to the menu) and whose tutorial reached the step;
        /// past the menu tutorials by default, with today's daily reward taken.
        /// </summary>
        private void StartAs(TutorialState step = TutorialState.ChestTutorialComplete, bool dailyRewardTaken = true)
        {
            StartAgain(() =>
            {
                // Each entry pairs a tutorial state with the profile call that completes it,
                // listed in tutorial order.
                var steps = new List<(TutorialState, Action)>
                {
                    (TutorialState.RaceTutorialComplete, Profile.Tutorial.OnRaceTutorialComplete),
                    (TutorialState.ZombieCreated, Profile.Tutorial.CompleteZombieCreation),
                    (TutorialState.CustomizeTutorialComplete, Profile.Tutorial.OnCustomizeTutorialComplete),
                    (TutorialState.WeaponryWindowTutorialComplete, Profile.Tutorial.OnWeponryWindowTutorialComplete),
                    (TutorialState.TutorialDaylyRewardTaked, Profile.Tutorial.OnTutorialDaylyRewardGiven),
                    (TutorialState.ChestTutorialComplete, Profile.Tutorial.OnChestTutorialComplete),
                };
                // Runs, in list order, each step whose state compares at or below the requested
                // one; passing RaceTutorialComplete always includes that first step.
                steps.Where(s => s.Item1 <= step).ToList().ForEach(s => s.Item2());
                // Stamping today's server date as the last reward date keeps the daily reward out
                // of startup; the daily reward test passes false so that it appears.
                if (dailyRewardTaken)
                    Profile.Inventory.UpdateLastDailyRewardDate(PlayFabTime.Date.Date.ToString(CultureInfo.InvariantCulture));
            });
        }

        /// <summary>
        /// Finds the button by its instantiated clone name, so this works only while a cloned
        /// NextButton is in the scene.
        /// </summary>
        private static void Next() => Do("click NextButton(Clone)");

        /// <summary>
        /// Sums everything a reward could pay: for example 100 CoinZ, 5 Teeth, 1 key, 0 tickets and
        /// 40 experience give 146, so a reward of any kind raises the total.
        /// </summary>
        private static int Riches() => Profile.Wallet.GetAmount(CurrencyType.CoinZ) + Profile.Wallet.GetAmount(CurrencyType.Teeth)
            + Profile.Inventory.Keys + Profile.Inventory.Tickets + Profile.Level.ExpInfo.ExpValue;

        [Fact]
        public void StartupRunsItsStatesInOrderAndOpensTheSideMenu()
        {
            StartAs();
            var path = new List<string>();
            string[] states = { "Init", "StartUpSequenceState", "StartupCheckState", "CheckDailyRewards", "ChooseWindowState", "MenuScreenState" };
            Assert.True(EngineLoop.RunUntil(() =>
            {
                var now = states.FirstOrDefault(s => In(s));
                // Each frame picks the first listed state the menu is in and records it only when
                // it differs from the last entry, so a state held for many frames appears once.
                if (now != null && path.LastOrDefault() != now) path.Add(now);
                return now == "MenuScreenState";
            }, 30));

            // Equality with the array means every startup state was passed through once, in this
            // order, with none skipped.
            Assert.Equal(states, path);
            // The flow controller's current window must be the very SideMenuWindow instance in the
            // scene.
            Assert.Same(UnityEngine.Object.FindObjectOfType<SideMenuWindow>(), MenuFlowController.Instance.CurrentWindow);
        }

        [Fact]
        public void TheMenuLoadedAgainRunsTheStartupAgainWithOneSideMenu()
        {
            StartAs();
            Reach("MenuScreenState");

            // Reloading MainMenu on its own, without the first scene, must start the flow over
            // from StartUpSequenceState.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Reach("StartUpSequenceState");
            Reach("MenuScreenState");
            EngineLoop.Step(5);

            // One side menu and one flow controller after the reload show that the old scene's
            // objects did not survive alongside the new ones.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<SideMenuWindow>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuFlowController>());
            Assert.Equal("PlayerSkeleton", MenuFlowController.Instance.Skeleton.name);
        }

        [Fact]
        public void SettingsKeepTheMusicSwitchAndBackClosesOnlyThem()
        {
            StartAs();
            Reach("MenuScreenState");

            Do("click Settings");
            Reach("SettingsPopUpState", 2);
            var settings = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
            // Music and Sound are each toggled once from their on state, so after a restart both
            // must be off, read from saved settings.
            Do("click Music");
            Do("click Sound");
            Do("click BackButton(Clone)");
            Reach("PopupDefaultState", 2);
            EngineLoop.Step(5);

            // A destroyed Unity object converts to false, so the window was destroyed; the popup
            // states reached with 2 are back at their default while the main state stayed
            // MenuScreenState.
            Assert.False(settings);
            Assert.True(In("PopupDefaultState", 2));
            Assert.True(In("MenuScreenState"));
            Assert.False(Profile.Settings.MusicEnabled);

            Restart();
            Reach("MenuScreenState");
            Assert.False(Profile.Settings.MusicEnabled);
            Assert.False(Profile.Settings.SfxEnabled);
        }

        [Fact]
        public void EscapeOnTheMainMenuOpensTheExitPopUpWhoseExitQuits()
        {
            StartAs();
            Reach("MenuScreenState");

            Do("key Escape");
            Reach("ExitAppPopUpState", 2);
            Do("click Exit");

            // Quitting is seen only as the loop's quit-request flag, which must be set within one
            // second.
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.QuitRequested, 1));
        }

        [Fact]
        public void TheExitPopUpsCancelAndTheChestRoomsBackLeaveSettingsAndEscapeWorking()
        {
            StartAs();
            Reach("MenuScreenState");
            Do("key Escape");
            Reach("ExitAppPopUpState", 2);
            Do("click Cancel");
            Reach("PopupDefaultState", 2);
            Do("click Settings");
            Reach("SettingsPopUpState", 2);
            Do("key Escape");
            Reach("PopupDefaultState", 2);

            Do("click Customize");
            Reach("CustomizeWindowState", 1);
            Do("key Escape");
            Reach("DefaultModalWindowState", 1);
            // Two extra steps let the closed modal settle before the popup states are checked,
            // still at their default.
            EngineLoop.Step(2);
            Assert.True(In("PopupDefaultState", 2));
            Do("click Keys");
            Reach("Choose Chest", 1);
            Do("key Escape");
            Reach("DefaultModalWindowState", 1);
            // With the chest room closed, Escape must again open the exit popup, so the Escape
            // path still works after all these windows.
            Do("key Escape");
            Reach("ExitAppPopUpState", 2);
        }

        [Fact]
        public void InTheTutorialReplayedFromSettingsPauseOpensTheExitWindowWhoseExitLeadsBackToTheMenu()
        {
            StartAs();
            Reach("MenuScreenState");
            Do("click Settings");
            Reach("SettingsPopUpState", 2);
            Do("click ReplayTutorial");
            // ReplayTutorial leaves the menu for the race scene; the wait ends once that scene's
            // local player exists.
            Assert.True(EngineLoop.RunUntil(() => UI.Game.GameSceneController.Instance?.LocalPlayer != null, 30));

            Do("click PauseButton");
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<ExitWindow>() != null, 1));
            Do("click Exit");
            Reach("MenuScreenState");
            Do("click Settings");
            Reach("SettingsPopUpState", 2);
            // Settings opens again and no quit was requested, so the pause window's Exit only left
            // the race.
            Assert.False(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ANewZombieIsCreatedAndItsNameSaved()
        {
            // With only the race tutorial done, startup leads into zombie creation.
            StartAs(TutorialState.RaceTutorialComplete);
            Reach("CreateZombieState");
            var window = UnityEngine.Object.FindObjectOfType<CreateZombieWindow>();
            Do("click Head");
            Do("click Clothes");
            Do("type Name Grave Gus");
            Next();
            Reach("MenuScreenState");

            // !window relies on Unity's destroyed-object check, so the creation window must be
            // gone within a second.
            Assert.True(EngineLoop.RunUntil(() => !window, 1));
            Assert.True(Profile.Tutorial.ZombieCreated);

            Restart();
            Reach("MenuScreenState");
            // The typed name is read back after a restart, so it must have been saved into the
            // profile data.
            Assert.Equal("Grave Gus", Profile.Data.DisplayName);
        }

        [Fact]
        public void TheDailyRewardIsGivenOnceADay()
        {
            StartAs(dailyRewardTaken: false);
            Reach("DailyRewardsState");
            int before = Riches();
            Next();
            Reach("MenuScreenState");
            int after = Riches();
            Assert.True(after > before);

            Restart();
            Reach("MenuScreenState");
            // A second start on the same day must pay nothing, so the total stays at the value
            // after the first reward.
            Assert.Equal(after, Riches());

            // Moving the server time offset forward a day makes the stored reward date
            // yesterday's, so the next start must show the reward again.
            PlayFabTitle.ServerTimeOffset += TimeSpan.FromDays(1);
            Restart();
            Reach("DailyRewardsState");
        }

        [Fact]
        public void ExperiencePastALevelOpensTheLevelUpWindowOnce()
        {
            StartAs();
            Reach("MenuScreenState");
            int before = Riches();

            // Adding 300 experience alone must carry the profile past a level and send the menu to
            // LevelUpState.
            Profile.Level.AddExp(300, Analytics.CurrencyItemType.Race);
            Reach("LevelUpState");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelUpWindow>());
            Next();
            // Level-up takes two Next presses; the second waits until the HUD is unblocked and a
            // NextButton exists again.
            Assert.True(EngineLoop.RunUntil(() => !MenuFlowController.Instance.MenuStateMachine.IsHudBlocked && UnityEngine.Object.FindObjectOfType<NextButton>(), 10));
            Next();
            Reach("MenuScreenState");

            // The total must grow by more than the 300 experience added, so the level-up reward
            // itself was paid.
            Assert.True(Riches() > before + 300);
            Assert.False(Profile.Level.NotYetRewardedForLevelUp);
            Restart();
            Reach("MenuScreenState");
            // After a restart no level-up window comes back, as the profile no longer marks the
            // level as unrewarded.
            Assert.False(UnityEngine.Object.FindObjectOfType<LevelUpWindow>());
        }

        [Fact]
        public void TheChosenLanguageLocalisesTheNextButton()
        {
            StartAs(TutorialState.RaceTutorialComplete);
            Reach("CreateZombieState");

            Profile.Data.Language = SystemLanguage.Russian;
            // Setting the language alone doesn't change the button already shown; restoring the
            // Next button makes its child texts read the new language.
            MenuFlowController.Instance.RestoreNextButton();

            var texts = UnityEngine.Object.FindObjectOfType<NextButton>().GetComponentsInChildren<Text>().Select(t => t.text);
            Assert.Contains("Далее", texts);
            // The format string is localised in the current language with 22 put in, including the
            // word chosen for that count.
            Assert.Equal("22 монеты", "{0} [0|Coin|CoinZ]".LocalizeFormat(22));
        }
    }
}
