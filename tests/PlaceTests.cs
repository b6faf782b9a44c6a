using DeadlyRun.Tutorial;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The menu's placed pieces as a player meets them: tutorial targets (J10), the race's exit window
    /// (J9), localised labels (J25), the key indicator (J20).
    /// </summary>
    public class PlaceTests : GameTest
    {
        private static T Find<T>(string name) where T : Component =>
            Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

        private static bool Press(string button)
        {
            Find<Button>(button)?.onClick.Invoke();
            return false;
        }

        /// <summary>
        /// A new player's first start; the profile's tutorial is moved on before the menu reads it.
        /// </summary>
        private static void StartAs(System.Action tutorialStep)
        {
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => Profile.Tutorial != null, 30));
            tutorialStep();
        }

        private static void FirstStartToTheMenu()
        {
            StartAs(() => Profile.Tutorial.CompleteUITutorial());
            Assert.True(EngineLoop.RunUntil(() => In("MenuScreenState") || Press("NextButton(Clone)"), 30));
        }

        [Fact]
        public void EachMenuTutorialStepShadesItsControl()
        {
            StartAs(() => { Profile.Tutorial.OnRaceTutorialComplete(); Profile.Tutorial.CompleteZombieCreation(); });
            TutorialShade Shade() => Object.FindObjectOfType<TutorialShade>();
            bool Asks(string text) => Object.FindObjectOfType<TutorialHeroPanel>()?.GetComponentInChildren<Text>().text.Contains(text) == true;
            Assert.True(EngineLoop.RunUntil(() => Asks("Click here") || Press("TutorialNext"), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Transform>("Customize").position, Shade().transform.position);

            Press("Customize");
            Assert.True(EngineLoop.RunUntil(() => Asks("look at your") || Press("TutorialNext"), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Transform>("WeaponsButton").position, Shade().transform.position);
            Assert.True(EngineLoop.RunUntil(() => Profile.Tutorial.IsCustomizeTutorialComplete && Shade() == null || Press("TutorialNext"), 10));

            MenuFlowController.Instance.OnBackClicked();
            Assert.True(EngineLoop.RunUntil(() => Asks("Tap Play"), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Button>("Race").transform.position, Shade().transform.position);
        }

        [Fact]
        public void ThePauseButtonOpensTheExitWindowWhoseExitSkipsTheTutorialRace()
        {
            StartAs(() => { });
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer != null, 30));
            Press("PauseButton");
            Assert.True(EngineLoop.RunUntil(() => Find<ExitWindow>("ExitWindow(Clone)") != null, 1));
            Assert.True(Find<Transform>("TutorialText").gameObject.activeSelf);

            Press("Exit");
            Assert.True(Profile.Tutorial.IsRaceTutorialComplete);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<CreateZombieWindow>() != null, 30));
            Assert.False(EngineLoop.QuitRequested);
        }

        [Fact]
        public void TheMenuAndSettingsLabelsShowTheChosenLanguage()
        {
            FirstStartToTheMenu();
            Assert.Equal("Race", Find<Button>("Race").GetComponentInChildren<Text>().text);
            Profile.Data.Language = SystemLanguage.Russian;
            Press("Settings");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<SettingsWindow>() != null, 2));
            Assert.Equal("Музыка", Object.FindObjectOfType<SettingsWindow>().transform.Find("Music/Label").GetComponent<Text>().text);
        }

        [Fact]
        public void TheKeyIndicatorOpensTheChestRoom()
        {
            FirstStartToTheMenu();
            Profile.Inventory.AddKeys(1, Analytics.CurrencyItemType.Cheat);
            Assert.True(EngineLoop.RunUntil(() => Find<Transform>("Keys").Find("Value").GetComponent<Text>().text == Profile.Inventory.Keys.ToString(), 3));
            Press("Keys");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<ChestRoomWindow>() != null, 2));
        }
    }
}
