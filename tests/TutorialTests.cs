/*
 * Plays the tutorial through the real game: the race levels Level0-a to Level0-d, the exit window
 * that skips them, the menu hints that follow, and the order in which PlayerTutorial unlocks menu
 * elements. Later levels are reached by calling the tutorial's start methods once Profile.Tutorial
 * exists, so the first scene then loads that level. A hint stops the game by pushing
 * Time.timeScale near zero and placing the control it asks for under TutorialCanvas. Asks
 * recognises that state, and PlayToTheFinish answers each hint with the input it wants until the
 * local player finishes.
 */
using System;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.States;
using DeadlyRun.Tutorial;

namespace DeadlyRun.Tests
{
    public class TutorialTests : GameTest
    {
        /// <summary>
        /// Null until the game scene and its local player exist, so waits use it only behind null
        /// checks.
        /// </summary>
        private static PlayerController Me => GameSceneController.Instance?.LocalPlayer;
        private static PlayerTutorial Tutorial => Profile.Tutorial;
        private static Button Button(string name) => GameObject.Find(name)?.GetComponent<Button>();
        /// <summary>
        /// A control counts as asked for only while time is nearly stopped (below 0.05) and the
        /// control sits directly under TutorialCanvas.
        /// </summary>
        private static bool Asks(string control) => Time.timeScale < 0.05f && GameObject.Find(control)?.transform.parent.name == "TutorialCanvas";

        /// <summary>
        /// The first start of a new player, or of one whose tutorial got as far as a level's start,
        /// until that level's race has its player.
        /// </summary>
        private static void StartAt(string level, Action stepReached = null)
        {
            // Steps the loop until the profile's tutorial exists, before any level is picked.
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => Tutorial != null, 30));
            // Runs after the tutorial exists but before the level loads, so a test can move the
            // tutorial forward and change which level loads.
            stepReached?.Invoke();
            // Done only when the loaded level matches and the local player has spawned.
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LoadedLevel == level && Me != null, 30));
        }

        /// <summary>
        /// Plays as a player who does what each hint asks, until the race is finished.
        /// </summary>
        private static void PlayToTheFinish()
        {
            Assert.True(EngineLoop.RunUntil(() =>
            {
                // ReadOn is called on every poll before the hint checks, so text hints do not
                // block the inputs below.
                ReadOn();
                if (Asks("JumpButton")) Do("tap");
                if (Asks("RunButton")) Do("click RunButton");
                if (Asks("UseButton")) Do("click UseButton");
                // The player's finish state ends the run, with a limit of 120 seconds.
                return Me.CurrentState?.StateType == StateType.FinishState;
            }, 120));
        }

        private static void AssertNextLevelLoads(string level)
        {
            // The loaded scene and the tutorial's own next level must both agree on the level.
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LoadedLevel == level && Tutorial.GetNextTutorialLevel() == level, 30));
        }

        [Fact]
        public void JumpLevelWaitsForTheJumpThenLoadsTheBoostLevel()
        {
            StartAt("Level0-a");
            Assert.True(EngineLoop.RunUntil(() => Button("TutorialNext") != null, 5));
            // The first hint waits in PrepareState until TutorialNext is clicked.
            Assert.Equal(StateType.PrepareState, Me.CurrentState.StateType);
            Do("click TutorialNext");
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.RunState, 5));
            // A tap before the jump hint changes nothing; the player keeps running.
            Do("tap");
            Assert.Equal(StateType.RunState, Me.CurrentState.StateType);
            Assert.True(EngineLoop.RunUntil(() => Asks("JumpButton"), 30));
            // Real time, unaffected by timeScale, measures how long the game takes to resume after
            // the tap.
            var tapped = Time.realtimeSinceStartup;
            Do("tap");
            Assert.True(EngineLoop.RunUntil(() => Time.timeScale >= 1, 1));
            // The slowdown is released over roughly 0.25 to 0.35 real seconds, and the tap ends in
            // a jump.
            Assert.InRange(Time.realtimeSinceStartup - tapped, 0.25f, 0.35f);
            Assert.Equal(StateType.JumpState, Me.CurrentState.StateType);

            PlayToTheFinish();
            AssertNextLevelLoads("Level0-b");
        }

        [Fact]
        public void BoostLevelWaitsForTheBoostThenLoadsTheJumperLevel()
        {
            // Starting the boost tutorial before the level loads makes the first scene load
            // Level0-b.
            StartAt("Level0-b", () => Tutorial.OnBoostTutorialStart());
            Assert.True(EngineLoop.RunUntil(() => Asks("RunButton"), 30));
            // When the run hint appears, the player holds exactly one food item.
            Assert.Equal(1, Me.Stomach.Count);
            var speed = Me.CurrentHorizontalSpeed;
            Do("click RunButton");
            // The boost raises horizontal speed immediately after the click.
            Assert.True(Me.CurrentHorizontalSpeed > speed);

            PlayToTheFinish();
            AssertNextLevelLoads("Level0-c");
        }

        [Fact]
        public void JumperLevelSpawnsAndRemovesItsBotThenLoadsTheWeaponLevel()
        {
            StartAt("Level0-c", () => Tutorial.OnJumperTutorialStart());
            // The jumper level spawns a tutorial bot whose identificator Id is 1.
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialBotIdentificator>() != null, 30));
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<TutorialBotIdentificator>().Id);

            PlayToTheFinish();
            // After the finish, no AI-controlled player is left in the scene.
            Assert.Null(UnityEngine.Object.FindObjectOfType<PlayerAIController>());
            AssertNextLevelLoads("Level0-d");
        }

        [Fact]
        public void WeaponLevelAsksForEachWeaponThenCompletesTheRaceTutorial()
        {
            StartAt("Level0-d", () => Tutorial.OnWeaponsTutorialStart());
            var uses = 0;
            // Counts every item use during the race.
            Me.ItemUsed += type => uses++;
            PlayToTheFinish();
            // The weapon level asks for three uses and leaves the first weapon slot empty.
            Assert.Equal(3, uses);
            Assert.Equal(PlayerItemType.None, Me.CurrentWeapons.First);

            Assert.True(EngineLoop.RunUntil(() => Tutorial.IsRaceTutorialComplete && UnityEngine.Object.FindObjectOfType<NextButton>() != null, 10));
            // The first NextButton click leaves the race results and brings up the RewardWindow.
            // The second leads on to zombie creation.
            Do("click NextButton(Clone)");
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<RewardWindow>() != null, 5));
            Do("click NextButton(Clone)");
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CreateZombieWindow>() != null, 30));
        }

        [Fact]
        public void ExitWindowSkipsTheRaceTutorialToTheMenu()
        {
            StartAt("Level0-a");
            // Waits for the jump hint, or for a text hint that ReadOn handles.
            Assert.True(EngineLoop.RunUntil(() => Asks("JumpButton") || ReadOn(), 30));
            Do("click PauseButton");
            // During the race tutorial, the exit window carries a TutorialText child.
            Assert.True(GameObject.Find("ExitWindow(Clone)/TutorialText") != null);
            Do("click Exit");

            // Exiting restores normal time, marks the race tutorial complete and moves to zombie
            // creation. It does not ask the engine to quit.
            Assert.Equal(1, Time.timeScale);
            Assert.True(Tutorial.IsRaceTutorialComplete);
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CreateZombieWindow>() != null, 30));
            Assert.Null(GameSceneController.Instance);
            Assert.False(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ExitWindowBetweenWeaponHintsLeavesTheMenuRunning()
        {
            StartAt("Level0-d", () => Tutorial.OnWeaponsTutorialStart());
            Assert.True(EngineLoop.RunUntil(() => Asks("UseButton"), 30));
            Do("click UseButton");
            // 6.8 seconds after the first weapon use lands between weapon hints. Exiting there
            // must still leave time scale at 1 in the menu.
            EngineLoop.RunFor(6.8f);
            Do("click PauseButton");
            Do("click Exit");
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CreateZombieWindow>() != null, 30));
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void MenuStepsHighlightTheirControlAndCompleteTheirStep()
        {
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => Tutorial != null, 30));
            // Skips the race tutorial and zombie creation so the menu starts at the customize
            // step.
            Tutorial.OnRaceTutorialComplete();
            Tutorial.CompleteZombieCreation();
            string Hint() => UnityEngine.Object.FindObjectOfType<TutorialHeroPanel>()?.GetComponentInChildren<Text>().text;
            // Polls for up to 10 seconds until the hero panel text contains the given words, or
            // ReadOn reports true.
            void TapUntil(string text) => Assert.True(EngineLoop.RunUntil(() => Hint()?.Contains(text) == true || ReadOn(), 10));

            TapUntil("Click here");
            Assert.True(GameObject.Find("Customize").activeInHierarchy);
            // Reading on does not clear the "Click here" hint. It stays after a frame until
            // Customize itself is clicked.
            ReadOn();
            EngineLoop.Step();
            Assert.Contains("Click here", Hint());
            Do("click Customize");
            TapUntil("weapons");
            // The hint about weapons appears before the customize step completes. Completion comes
            // only after more reading.
            Assert.False(Tutorial.IsCustomizeTutorialComplete);
            Assert.True(EngineLoop.RunUntil(() => Tutorial.IsCustomizeTutorialComplete || ReadOn(), 10));

            // The back button is clicked only once the tutorial shade has gone.
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialShade>() == null, 5));
            Do("click BackButton(Clone)");
            TapUntil("Tap Play");
            Do("click Race");
            TapUntil("click RACE");
            Assert.False(Tutorial.IsWeaponryWindowTutorialComplete);
            Do("click NextButton(Clone)");
            // The weaponry window step completes on the NextButton click, and a local race then
            // starts.
            Assert.True(Tutorial.IsWeaponryWindowTutorialComplete);
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.Race is LocalRace, 30));
        }

        [Fact]
        public void TutorialStepsUnlockTheMenuInOrder()
        {
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => Tutorial != null, 30));
            // A fresh tutorial starts at Level0-a.
            Assert.Equal("Level0-a", Tutorial.GetNextTutorialLevel());
            Tutorial.OnWeaponsTutorialStart();
            Tutorial.OnBoostTutorialStart();
            // Starting the boost tutorial after the weapons tutorial leaves the next level at
            // Level0-d.
            Assert.Equal("Level0-d", Tutorial.GetNextTutorialLevel());
            Tutorial.OnRaceComplete();
            Assert.True(Tutorial.IsRaceTutorialComplete);
            // The customize button stays hidden until a zombie has been created.
            Assert.Equal(ShowElementType.DontShow, Tutorial.ShowCustomizeButton);

            Tutorial.CompleteZombieCreation();
            // The customize button is highlighted after zombie creation, plainly shown once its
            // step completes, and only then is the weaponry window step available.
            Assert.Equal(ShowElementType.Highlight, Tutorial.ShowCustomizeButton);
            Assert.False(Tutorial.IsWeaponryWindowTutorialAvailable);
            Tutorial.OnCustomizeTutorialComplete();
            Assert.Equal(ShowElementType.JustShow, Tutorial.ShowCustomizeButton);
            Assert.True(Tutorial.IsWeaponryWindowTutorialAvailable);
            Tutorial.OnWeponryWindowTutorialComplete();
            Assert.True(Tutorial.IsTutorialDaylyRewardAvailavble);
            Tutorial.OnTutorialDaylyRewardGiven();
            Assert.True(Tutorial.IsChestButtonTutorialAvailable);
            Tutorial.OnChestTutorialComplete();

            // The boosters button stays hidden until the first multiplayer race start after the
            // chest step. That start highlights it.
            Assert.Equal(ShowElementType.DontShow, Tutorial.ShowBoostersButton);
            Tutorial.OnRaceStart(Analytics.RaceType.Multi);
            Assert.Equal(ShowElementType.Highlight, Tutorial.ShowBoostersButton);
            Tutorial.OnRaceStart(Analytics.RaceType.Multi);
            // At the second race start, the quests button is still hidden because the boosters
            // step is not done. It is highlighted at the next start once that step completes.
            Assert.Equal(ShowElementType.DontShow, Tutorial.ShowQuestsButton);
            Tutorial.OnBoostersTutorialComplete();
            Tutorial.OnRaceStart(Analytics.RaceType.Multi);
            Assert.Equal(ShowElementType.Highlight, Tutorial.ShowQuestsButton);
            Tutorial.OnQuestsTutorialComplete();
            Assert.Equal(ShowElementType.JustShow, Tutorial.ShowQuestsButton);
            Assert.Equal(ShowElementType.JustShow, Tutorial.ShowBoostersButton);
            // Arena stays disabled at the end of this sequence.
            Assert.False(Tutorial.IsArenaEnabled);
        }
    }
}
