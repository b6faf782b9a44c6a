/*
 * Sends the current player's PlayFab ID to the Ping CloudScript function without waiting for a
 * reply, either once or repeatedly. Loop pings now, then uses a DOTween delayed call to run itself
 * again after the given number of seconds, so each ping schedules the next.
 */
using System.Collections.Generic;
using DeadlyRun.Utils;
using DG.Tweening;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class PingCommand : CloudCommandBase
    {
        protected override string functionName => "Ping";

        protected override Dictionary<string, string> parameters
        {
            get
            {
                var dictionary = new Dictionary<string, string>();

                dictionary.Add("PlayFabID", GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);

                return dictionary;
            }
        }

        protected override List<string> returnedValues => null;

        public void Execute()
        {
            // Calls the base fire-and-forget overload with logging on.
            Execute(true);
        }

        public void Loop(float time)
        {
            Execute();
            DOVirtual.DelayedCall(time, () => { Loop(time); });
        }
    }
}
