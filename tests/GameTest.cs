using System;
using System.IO;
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
            Host.Scenes.Register();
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

        protected static T Create<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
