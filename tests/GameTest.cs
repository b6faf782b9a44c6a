using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeadlyRun.Tests
{
    /// <summary>
    /// Each test runs on a fresh engine stand-in with its own data folder and the host's scenes.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataFolder;

        protected GameTest()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "deadlyrun-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DEADLYRUN_DATA", DataFolder);
            EngineLoop.Reset();
            RestoreGameStatics();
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

        protected static T Create<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
