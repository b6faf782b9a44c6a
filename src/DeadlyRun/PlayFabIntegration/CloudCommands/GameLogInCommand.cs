/*
 * Calls the LogIn2 CloudScript function with the current player's PlayFab ID, the device's unique
 * identifier and the application version. It turns the NeedUpdate and ServerDate results into a
 * LoginResult. The parameters are read when the request is built, so the PlayFabManager instance
 * must already hold the player's ID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using DeadlyRun.Utils;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class GameLogInCommand : CloudCommandBase
    {
        protected override string functionName => "LogIn2";
        protected override Dictionary<string, string> parameters
        {
            get
            {
                var dictionary = new Dictionary<string, string>();

                dictionary.Add("playFabID", GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);
                dictionary.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
                dictionary.Add("version", Application.version);

                return dictionary;
            }
        }

        protected override List<string> returnedValues
        {
            get
            {
                var list = new List<string>();

                list.Add("NeedUpdate");
                list.Add("ServerDate");

                return list;
            }
        }

        public async Task<LoginResult> Execute()
        {
            var result = await ExecuteAsync(true);

            var loginResult = new LoginResult();

            // bool.Parse accepts "True" or "False" in any letter case, which is the text the base
            // class gives for a JSON boolean; any other text throws FormatException.
            bool needUpdate = bool.Parse(result["NeedUpdate"]);
            // True becomes Required and false NotRequired.
            loginResult.updateRequired = needUpdate ? LoginResult.UpdateRequired.Required : LoginResult.UpdateRequired.NotRequired;

            // ServerDate is null when the script left it out, and the struct then keeps
            // default(DateTime).
            if(result["ServerDate"]!=null)
                loginResult.ServerDate = DateTime.Parse(result["ServerDate"]);

            return loginResult;
        }

        public struct LoginResult
        {
            public DateTime ServerDate;
            public UpdateRequired updateRequired;

            public enum UpdateRequired
            {
                Required = 0,
                NotRequired = 1,
                CheckError = 2
            }
        }
    }
}
