global using Xunit;
global using UnityEngine;
global using System.Linq;
global using DeadlyRun.Core.Players;
global using UnityEngine.UI;
global using DeadlyRun.UI.Game;
global using DeadlyRun.Menu.Controllers;
global using DeadlyRun.UI.Windows.Abstract;
global using DeadlyRun.UI.Windows.Abstract.Menu;
global using DeadlyRun.PlayFabIntegration;
global using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeadlyRun.Tests
{
    /// <summary>
    /// Each test runs on a fresh engine stand-in with its own data folder and the host's scenes.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataFolder;

        /// <summary>
        /// What the game logs (standard output) during the test.
        /// </summary>
        protected readonly StringWriter Log = new StringWriter();

        private readonly TextWriter console = Console.Out;

        protected GameTest()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "deadlyrun-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DEADLYRUN_DATA", DataFolder);
            // The server's clock stands at today's noon, so no run crosses midnight.
            PlayFab.PlayFabTitle.ServerTimeOffset = DateTime.UtcNow.Date.AddHours(12) - DateTime.UtcNow;
            ResetEngine();
            RestoreGameStatics();
            Console.SetOut(Log);
        }

        /// <summary>
        /// A fresh engine with the host's scenes, whose draws start from a fixed seed (the host's
        /// come from the clock), so a failure repeats.
        /// </summary>
        protected static void ResetEngine()
        {
            EngineLoop.Reset();
            UnityEngine.Random.seed = 0;
            Host.Scenes.Register();
        }

        private static List<(FieldInfo field, object value)> gameStatics;

        /// <summary>
        /// A test is a fresh start of the game: the game's static fields get back the values they had
        /// before the first test, as in a new process.
        /// </summary>
        protected static void RestoreGameStatics()
        {
            if (gameStatics == null)
            {
                gameStatics = typeof(AppController).Assembly.GetTypes()
                    .Where(type => !type.ContainsGenericParameters)
                    .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(field => !field.IsLiteral && !field.IsInitOnly)
                    .Select(field => (field, field.GetValue(null)))
                    .ToList();
                return;
            }
            foreach (var (field, value) in gameStatics)
            {
                field.SetValue(null, value);
            }
        }

        public virtual void Dispose()
        {
            Console.SetOut(console);
            PlayFab.PlayFabTitle.ServerTimeOffset = TimeSpan.Zero;
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("DEADLYRUN_DATA", null);
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }

        protected static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            EngineLoop.Step();
        }

        /// <summary>
        /// Starts the game from its first scene as a player who has done the race tutorial and
        /// created the zombie.
        /// </summary>
        protected static void StartPastRaceTutorial()
        {
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => Core.Players.Profile.Tutorial != null, 30));
            Core.Players.Profile.Tutorial.OnRaceTutorialComplete();
            Core.Players.Profile.Tutorial.CompleteZombieCreation();
        }

        protected static bool In(string state, int layer = 0) =>
            MenuSceneController.Instance != null && MenuSceneController.Instance.MenuAnimator.GetCurrentAnimatorStateInfo(layer).IsName(state);

        protected static void Reach(string state, int layer = 0) => Assert.True(EngineLoop.RunUntil(() => In(state, layer), 30), "no " + state);

        /// <summary>
        /// Runs a host command (README: `click NAME`, `key NAME`, ...) as a user's input, then two frames.
        /// </summary>
        protected static void Do(string command)
        {
            Host.Program.Execute(command);
            EngineLoop.Step(2);
        }

        /// <summary>
        /// Starts the game from its first scene as a new process does.
        /// </summary>
        protected static void Start()
        {
            typeof(PlayFabUidManager).GetField("registred", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            LoadScene(AppController.FirstScene);
        }

        protected static void Restart()
        {
            ResetEngine();
            Start();
        }

        /// <summary>
        /// A player who started once (the menu then stood in for) and got what setup gives, starting again.
        /// </summary>
        protected static void StartAgain(Action setup)
        {
            bool loaded = false;
            SceneCatalog.Register("MainMenu", () => loaded = true);
            Start();
            Assert.True(EngineLoop.RunUntil(() => loaded, 30));
            setup();
            EngineLoop.Step(5);
            Restart();
        }

        /// <summary>
        /// A player past the menu tutorial who got what setup gives, on the main menu of a second start.
        /// </summary>
        protected static void StartMenu(Action setup = null)
        {
            StartAgain(() =>
            {
                Core.Players.Profile.Tutorial.CompleteZombieCreation();
                Core.Players.Profile.Tutorial.CompleteUITutorial();
                setup?.Invoke();
            });
            ReachTheMenu();
        }

        /// <summary>
        /// Waits for the menu, taking the daily reward on the way.
        /// </summary>
        protected static void ReachTheMenu()
        {
            Assert.True(EngineLoop.RunUntil(() => In("DailyRewardsState") || In("MenuScreenState"), 30));
            if (In("DailyRewardsState"))
                Do("click NextButton(Clone)");
            Reach("MenuScreenState");
        }

        protected static void RestartToMenu()
        {
            Restart();
            ReachTheMenu();
        }

        /// <summary>
        /// Taps the tutorial hero's hint, if one is shown, to read on.
        /// </summary>
        protected static bool ReadOn()
        {
            if (GameObject.Find("TutorialNext") != null) Do("click TutorialNext");
            return false;
        }

        protected static T Create<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
