using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using DeadlyRun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part: loads the first scene, steps the frame loop until Application.Quit() or
    /// for the seconds given as the first argument, and hands typed commands to the game.
    /// </summary>
    public static class Program
    {
        private static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
            Scenes.Register();
            // Unity loads the game's assembly before its first scene.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(AppController).TypeHandle);
            SceneManager.LoadScene(AppController.FirstScene);
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    Commands.Enqueue(line.Trim());
                }
            }) { IsBackground = true };
            reader.Start();
            bool paced = !Console.IsInputRedirected;
            string waiting = null;
            while (!EngineLoop.QuitRequested && Time.realtimeSinceStartup < seconds)
            {
                while (waiting != null || Commands.TryDequeue(out waiting))
                {
                    if (!Run(ref waiting))
                    {
                        break;
                    }
                }
                EngineLoop.Step();
                if (paced)
                {
                    Thread.Sleep((int)(EngineLoop.FixedDeltaTime * 1000));
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs one command line; false while it waits for its time on the loop's clock ("@SECONDS command").
        /// </summary>
        private static bool Run(ref string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && words[0].StartsWith("@"))
            {
                if (Time.realtimeSinceStartup < float.Parse(words[0].Substring(1), CultureInfo.InvariantCulture))
                {
                    return false;
                }
                words = words.Skip(1).ToArray();
            }
            line = null;
            if (words.Length == 0)
            {
                return true;
            }
            switch (words[0])
            {
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "tap":
                    Input.Tap();
                    break;
                case "click":
                    string name = string.Join(" ", words.Skip(1));
                    Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.interactable);
                    if (button != null)
                    {
                        button.onClick.Invoke();
                    }
                    else
                    {
                        Debug.LogWarning("No button named " + name);
                    }
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Debug.LogWarning("Unknown command: " + words[0]);
                    break;
            }
            return true;
        }
    }
}
