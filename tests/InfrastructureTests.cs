using System.Collections;
using System.Collections.Generic;
using DeadlyRun.Queue;
using DeadlyRun.Queue.Commands;
using UnityEngine;
using Utils;
using Xunit;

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

        [Fact]
        public void SoftResetDropsSingletonsAndLoadsTheFirstScene()
        {
            var coroutiner = Create<Coroutiner>();
            EngineLoop.Step();

            AppController.SoftReset();
            EngineLoop.Step(2);

            Assert.True(coroutiner == null);
            Assert.NotSame(coroutiner, Coroutiner.Instance);
            Assert.True(AppController.Instance != null);
        }
    }
}
