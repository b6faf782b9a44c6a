/*
 * Gets a uid from a cloud command, but first logs in once to a newly created account with a random
 * custom id. TakeUid awaits that login only while the static flag is unset. The service's success
 * and error callbacks are turned into an awaitable task through a TaskCompletionSource.
 */
using System;
using System.Threading.Tasks;
using DeadlyRun.PlayFabIntegration.CloudCommands;
using DeadlyRun.Tools;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;


namespace DeadlyRun.PlayFabIntegration
{
    public static class PlayFabUidManager
    {
        private static bool registred;

        public static async Task<uint> TakeUid()
        {
            // The flag is set only in the success callback, so a failed login is tried again on
            // the next call, and calls that overlap before the first login ends may each log in.
            if (!registred)
                await RegisterTestAccount();
            return await new TakeUidCommand().Execute();
        }

        /// <summary>
        /// Logs in with a random 32-character custom id and creates the account; on failure it
        /// throws with the service error message.
        /// </summary>
        private static async Task<LoginResult> RegisterTestAccount()
        {
            var tcs = new TaskCompletionSource<LoginResult>();
            var request = new LoginWithCustomIDRequest
            {
                TitleId = "PLAYFAB_TITLE_ID", 
                CustomId = Tools.Tools.RandomString(32), 
                CreateAccount = true,   
            };

            PlayFabClientAPI.LoginWithCustomID(request, result =>
                { registred = true;
                    tcs.SetResult(result); }, error =>
            {
                Debug.LogError(error.ErrorMessage + " " + request.CustomId);
                // This faults the task, so TakeUid throws before running the command.
                tcs.SetException(new Exception(error.ErrorMessage));
            }, null);
            return await tcs.Task;
        }
    }
}
