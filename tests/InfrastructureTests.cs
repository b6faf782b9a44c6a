using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Queue;
using DeadlyRun.Queue.Commands;
using DeadlyRun.UI.Game;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

namespace DeadlyRun.Tests
{
    public class InfrastructureTests : GameTest
    {
        private class Context
        {
            public readonly List<string> Log = new List<string>();
        }

        private class LoggingCommand : SimpleCommand, IInjectable<Context>
        {
            private readonly string name;
            private readonly int frames;
            private Context context;

            public LoggingCommand(string name, int frames = 1)
            {
                this.name = name;
                this.frames = frames;
            }

            public void Inject(Context injection)
            {
                context = injection;
            }

            public override void Start()
            {
                context.Log.Add(name + " start");
            }

            public override IEnumerator Update()
            {
                for (int i = 0; i < frames; i++)
                {
                    yield return null;
                }
                context.Log.Add(name + " end");
            }
        }

        [Fact]
        public void QueueRunsCommandsOneAtATimeInOrderWithInjections()
        {
            Create<Coroutiner>();
            var context = new Context();
            var queue = new ExecutionQueue(new MassInjector());
            queue.AddInjector(Injector.Create(context));
            queue.AddToEndOfQueue(new LoggingCommand("first", 3));
            queue.AddToEndOfQueue(new LoggingCommand("second"));
            queue.StartProcessing();

            EngineLoop.Step(20);

            Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, context.Log);
        }

        private class ThrowingCommand : SimpleCommand
        {
            public override void Start()
            {
                throw new System.InvalidOperationException("broken command");
            }
        }

        [Fact]
        public void QueueSkipsACommandWhoseStartThrows()
        {
            Create<Coroutiner>();
            var context = new Context();
            var queue = new ExecutionQueue(new MassInjector());
            queue.AddInjector(Injector.Create(context));
            queue.AddToEndOfQueue(new ThrowingCommand());
            queue.AddToEndOfQueue(new LoggingCommand("injected"));
            queue.StartProcessing();

            EngineLoop.Step(10);

            Assert.Equal(new[] { "injected start", "injected end" }, context.Log);
        }

        [Fact]
        public void GlobalSingletonKeepsTheFirstInstanceAcrossScenes()
        {
            var first = Create<Coroutiner>("first");
            var second = Create<Coroutiner>("second");
            EngineLoop.Step();

            Assert.Same(first, Coroutiner.Instance);
            Assert.True(second == null);

            LoadScene(AppController.FirstScene);
            EngineLoop.Step();
            Assert.True(first != null);
        }

        /// <summary>
        /// The debug panel's cheat during a new player's tutorial race (in Photon's offline room):
        /// the game loads again as from a fresh start, out of the room, with one ping loop and no
        /// exception.
        /// </summary>
        [Fact]
        public void SoftResetDropsSingletonsAndLoadsTheFirstScene()
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                LoadScene(AppController.FirstScene);
                Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer != null, 30));
                Assert.True(PhotonNetwork.inRoom);
                var coroutiner = Coroutiner.Instance;
                foreach (var name in new[] { "ParamsSwitcher", "CompleteUITutorial" })
                {
                    Object.FindObjectsOfType<Button>().First(button => button.name == name).onClick.Invoke();
                }
                Assert.True(EngineLoop.RunUntil(() => log.ToString().Contains("Soft reset"), 2));
                var reset = log.ToString().Length;
                Assert.True(EngineLoop.RunUntil(() => coroutiner == null && MenuSceneController.Instance != null, 30));
                EngineLoop.RunFor(20);

                Assert.True(Coroutiner.Instance != null && AppController.Instance != null);
                Assert.False(PhotonNetwork.inRoom);
                Assert.DoesNotContain("[Exception]", log.ToString());
                Assert.InRange(Regex.Matches(log.ToString().Substring(reset), "PingV2").Count, 3, 5);
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
