/*
 * Asks the CreateSharedGroup CloudScript function to create a shared group, passing the PlayFab ID
 * and user name given at construction. Nothing is read back from the script, so the awaited task
 * only signals that the call finished, and it faults if PlayFab reports an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class CreateSharedGroupCommand : CloudCommandBase
    {
        private string playFabID;
        private string username;

        protected override string functionName => "CreateSharedGroup";

        protected override Dictionary<string, string> parameters
        {
            get
            {
                var dictionary = new Dictionary<string, string>();

                dictionary.Add("PlayFabId", playFabID);
                dictionary.Add("UserName", username);

                return dictionary;
            }
        }

        protected override List<string> returnedValues => null;

        public CreateSharedGroupCommand(string playFabID, string username)
        {
            this.playFabID = playFabID;
            this.username = username;
        }

        public async Task Execute()
        {
            await ExecuteAsync(true);
        }
    }
}
