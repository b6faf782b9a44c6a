/*
 * Checks menu pieces as a first-time player meets them: where the tutorial shade sits at each
 * step, labels in the chosen language, and the key counter. StartAs loads the first scene, waits
 * for the profile's tutorial and then moves it on, so the menu reads the changed progress;
 * FirstStartToTheMenu completes the UI tutorial and goes on to the menu. Find picks a component of
 * the given type by its object name.
 */
using DeadlyRun.Tutorial;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The menu's placed pieces as a player meets them: tutorial targets, localised labels
    /// and the key indicator.
    /// </summary>
    public class PlaceTests : GameTest
    {
        /// <summary>
        /// Gives null when no object of that type has the name, and the first one found when
        /// several do.
        /// </summary>
        private static T Find<T>(string name) where T : Component =>
            Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

        /// <summary>
        /// A new player's first start; the profile's tutorial is moved on before the menu reads it.
        /// </summary>
        private static void StartAs(System.Action tutorialStep)
        {
            LoadScene(AppController.FirstScene);
            // The tutorial step can only run once the profile has loaded, hence this wait before
            // calling it.
            Assert.True(EngineLoop.RunUntil(() => Profile.Tutorial != null, 30));
            tutorialStep();
        }

        private static void FirstStartToTheMenu()
        {
            StartAs(() => Profile.Tutorial.CompleteUITutorial());
            ReachTheMenu();
        }

        [Fact]
        public void EachMenuTutorialStepShadesItsControl()
        {
            StartAs(() => { Profile.Tutorial.OnRaceTutorialComplete(); Profile.Tutorial.CompleteZombieCreation(); });
            TutorialShade Shade() => Object.FindObjectOfType<TutorialShade>();
            bool Asks(string text) => Object.FindObjectOfType<TutorialHeroPanel>()?.GetComponentInChildren<Text>().text.Contains(text) == true;
            // Each wait ends when the hero panel asks for the step or ReadOn is true; the extra
            // Step lets the shade move before its position is compared with its target control.
            Assert.True(EngineLoop.RunUntil(() => Asks("Click here") || ReadOn(), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Transform>("Customize").position, Shade().transform.position);

            Do("click Customize");
            Assert.True(EngineLoop.RunUntil(() => Asks("look at your") || ReadOn(), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Transform>("WeaponsButton").position, Shade().transform.position);
            // The customise step is over once the profile records it as complete and no shade is
            // left.
            Assert.True(EngineLoop.RunUntil(() => Profile.Tutorial.IsCustomizeTutorialComplete && Shade() == null || ReadOn(), 10));

            Do("click BackButton(Clone)");
            Assert.True(EngineLoop.RunUntil(() => Asks("Tap Play"), 10));
            EngineLoop.Step();
            Assert.Equal(Find<Button>("Race").transform.position, Shade().transform.position);
        }

        [Fact]
        public void TheMenuAndSettingsLabelsShowTheChosenLanguage()
        {
            FirstStartToTheMenu();
            Assert.Equal("Race", Find<Button>("Race").GetComponentInChildren<Text>().text);
            Profile.Data.Language = SystemLanguage.Russian;
            Do("click Settings");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<SettingsWindow>() != null, 2));
            // The settings window opens after the language change, so its Music label must already
            // come out in the new language.
            Assert.Equal("Музыка", Object.FindObjectOfType<SettingsWindow>().transform.Find("Music/Label").GetComponent<Text>().text);
        }

        [Fact]
        public void TheKeyIndicatorOpensTheChestRoom()
        {
            FirstStartToTheMenu();
            Profile.Inventory.AddKeys(1, Analytics.CurrencyItemType.Cheat);
            // The counter may lag a frame behind, so this waits until the Keys Value text equals
            // the inventory's key count after the added key.
            Assert.True(EngineLoop.RunUntil(() => Find<Transform>("Keys").Find("Value").GetComponent<Text>().text == Profile.Inventory.Keys.ToString(), 3));
            Do("click Keys");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<ChestRoomWindow>() != null, 2));
        }
    }
}
