/*
 * Calls the InitSharedGroup CloudScript function for the shared group and player given at
 * construction, sending them as SharedGroupId and PlayFabId. No result keys are requested, so the
 * awaited task carries no data; it completes once the script returns and faults on a PlayFab
 * error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class InitSharedGroupCommand : CloudCommandBase
    {
        private string playFabID;
        private string sharedGroupId;

        protected override string functionName => "InitSharedGroup";

        protected override Dictionary<string, string> parameters
        {
            get
            {
                var dictionary = new Dictionary<string, string>();

                dictionary.Add("PlayFabId", playFabID);
                dictionary.Add("SharedGroupId", sharedGroupId);

                return dictionary;
            }
        }

        protected override List<string> returnedValues => null;

        public InitSharedGroupCommand(string playFabID, string sharedGroupId)
        {
            this.playFabID = playFabID;
            this.sharedGroupId = sharedGroupId;
        }

        public async Task Execute()
        {
            await ExecuteAsync(true);
        }
    }
}
