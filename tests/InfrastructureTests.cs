/*
 * Checks two pieces of the test harness: the command queue must log a command whose Start throws,
 * skip it and still run the next command, and the debug soft-reset cheat must tear the game down
 * and rebuild it from the first scene. Both tests advance time by stepping EngineLoop and read
 * their results from the shared Log text.
 */
using System;
using System.Text.RegularExpressions;
using DeadlyRun.Queue;
using DeadlyRun.Queue.Commands;
using Utils;

namespace DeadlyRun.Tests
{
    public class InfrastructureTests : GameTest
    {
        /// <summary>
        /// Throws from Start, so the queue has to cope with a failing command; its message is the
        /// text the first test looks for in Log.
        /// </summary>
        private class BrokenCommand : SimpleCommand
        {
            public override void Start() => throw new InvalidOperationException("broken command");
        }

        /// <summary>
        /// Adds nothing to SimpleCommand, so its IsOver only shows that the queue reached it after
        /// the broken command.
        /// </summary>
        private class PlainCommand : SimpleCommand
        {
        }

        [Fact]
        public void TheQueueSkipsACommandWhoseStartThrowsAndGoesOn()
        {
            Create<Coroutiner>();
            var queue = new ExecutionQueue(new MassInjector());
            var next = new PlainCommand();
            queue.AddToEndOfQueue(new BrokenCommand());
            queue.AddToEndOfQueue(next);
            queue.StartProcessing();
            // The broken command is queued first, so the next one can only finish within these ten
            // steps if the queue moved past the failure.
            EngineLoop.Step(10);

            Assert.Contains("broken command", Log.ToString());
            Assert.True(next.IsOver);
        }

        /// <summary>
        /// The debug panel's cheat during a new player's tutorial race (in Photon's offline room):
        /// the game loads again as from a fresh start, out of the room, with one ping loop and no
        /// exception.
        /// </summary>
        [Fact]
        public void SoftResetDropsSingletonsAndLoadsTheFirstScene()
        {
            LoadScene(AppController.FirstScene);
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer != null, 30));
            Assert.True(PhotonNetwork.inRoom);
            var coroutiner = Coroutiner.Instance;
            Do("click ParamsSwitcher");
            Do("click CompleteUITutorial");
            Assert.True(EngineLoop.RunUntil(() => Log.ToString().Contains("Soft reset"), 2));
            // Records how long the log was at the reset, so the ping count below reads only text
            // written after it.
            var reset = Log.ToString().Length;
            // Unity's == treats a destroyed object as null, so the captured coroutiner turns null
            // once the old singleton is destroyed; the wait also needs the menu scene to be up.
            Assert.True(EngineLoop.RunUntil(() => coroutiner == null && MenuSceneController.Instance != null, 30));
            EngineLoop.RunFor(20);

            Assert.True(Coroutiner.Instance != null && AppController.Instance != null);
            Assert.False(PhotonNetwork.inRoom);
            Assert.DoesNotContain("[Exception]", Log.ToString());
            // Over the twenty seconds after the reset, the test takes three to five PingV2 lines
            // to mean that exactly one ping loop is running.
            Assert.InRange(Regex.Matches(Log.ToString().Substring(reset), "PingV2").Count, 3, 5);
        }
    }
}
