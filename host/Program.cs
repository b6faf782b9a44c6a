using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
            Execute(words);
            return true;
        }

        /// <summary>
        /// Runs one command now, as a user's input reaches the game; an exception thrown inside it is
        /// logged as Unity logs it, and the game goes on.
        /// </summary>
        public static void Execute(string command) => Execute(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));

        private static void Execute(string[] words)
        {
            if (words.Length == 0)
            {
                return;
            }
            try
            {
                Command(words);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Command(string[] words)
        {
            switch (words[0])
            {
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "tap":
                    Input.Tap();
                    break;
                case "click":
                    int n = words.Length > 2 && int.TryParse(words[words.Length - 1], out int last) ? last : 0;
                    Selectable control = Control<Selectable>(string.Join(" ", words.Skip(1).Take(words.Length - (n > 0 ? 2 : 1))), Math.Max(n, 1));
                    if (control is Toggle toggle)
                    {
                        // As Unity's: a toggle that is on in a group (none lets switching off) stays on.
                        toggle.isOn = !toggle.isOn || toggle.group != null;
                    }
                    else if (control is Button button)
                    {
                        button.onClick.Invoke();
                    }
                    break;
                case "type":
                    InputField field = Control<InputField>(words[1]);
                    if (field != null)
                    {
                        field.text = "";
                        foreach (char c in string.Join(" ", words.Skip(2)))
                        {
                            char added = field.onValidateInput?.Invoke(field.text, field.text.Length, c) ?? c;
                            field.text += added == '\0' ? "" : added.ToString();
                        }
                        field.onEndEdit.Invoke(field.text);
                    }
                    break;
                case "slide":
                    Slider slider = Control<Slider>(words[1]);
                    if (slider != null)
                    {
                        slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    }
                    break;
                case "net":
                    Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    if (words[1] == "off")
                    {
                        // A device that loses its network times out of Photon's server.
                        PhotonNetwork.StandInDropConnection(DisconnectCause.DisconnectByClientTimeout);
                    }
                    break;
                case "focus":
                    EngineLoop.SetApplicationFocus(words[1] == "on");
                    break;
                case "screen":
                    foreach (Transform t in Shown())
                    {
                        Text text = t.GetComponent<Text>();
                        if (text != null && text.enabled && text.text.Length > 0 && !Faded(t))
                        {
                            Console.WriteLine(Path(t) + ": " + text.text);
                        }
                    }
                    Console.WriteLine("controls: " + string.Join(", ", Shown().Select(t => t.GetComponent<Selectable>())
                        .Where(c => c != null && c.interactable).Select(c => c.name).Distinct()));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Debug.LogWarning("Unknown command: " + words[0]);
                    break;
            }
        }

        /// <summary>
        /// The active objects of the scenes, in hierarchy order.
        /// </summary>
        private static IEnumerable<Transform> Shown()
        {
            IEnumerable<Transform> Below(Transform t) => new[] { t }.Concat(t.Cast<Transform>().SelectMany(Below));
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Below)
                .Where(t => t.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// True under a CanvasGroup whose alpha is 0: kept, but not seen.
        /// </summary>
        private static bool Faded(Transform t) => t != null && (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha == 0 || Faded(t.parent));

        private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        /// <summary>
        /// The n-th active, interactable control of that type named NAME (or whose path ends with NAME).
        /// </summary>
        private static T Control<T>(string name, int n = 1) where T : Selectable
        {
            T control = Shown().Select(t => t.GetComponent<T>())
                .Where(c => c != null && c.interactable && (c.name == name || Path(c.transform).EndsWith("/" + name))).Skip(n - 1).FirstOrDefault();
            if (control == null)
            {
                Debug.LogWarning("No " + typeof(T).Name + " named " + name + (n > 1 ? " " + n : ""));
            }
            return control;
        }
    }
}
