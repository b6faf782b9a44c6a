/*
 * Wraps the Facebook SDK: Init starts or activates the SDK, LoadName turns a Graph API callback
 * into a task that yields the user's name, and Connect returns a task that completes once login
 * finishes. Login is deferred. Connect only sets a flag and a fresh completion source, and the
 * next OnGUI call sends the login request with the read permissions. AuthCallback then logs the
 * outcome and completes the task with the login result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Tools;
using DeadlyRun.Utils;
using Facebook.Unity;
using UnityEngine;


namespace DeadlyRun.Social
{
    public class FacebookController : GameGlobalMonoBehaviour<FacebookController>
    {
        private bool needLogIn;

        private TaskCompletionSource<ILoginResult> taskCompletion;

        protected override void Init()
        {
            // If the SDK is already set up, only the app activation is needed; otherwise
            // activation waits for InitCallback.
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, null, null);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        public async Task<string> LoadName()
        {
            var tcs = new TaskCompletionSource<string>();
            FB.API("me?fields=name", HttpMethod.GET, result =>
            {
                // Completes the task from inside the SDK callback; the result must contain a
                // "name" entry or the indexer throws.
                tcs.SetResult(result.ResultDictionary["name"].ToString());
            });

            return await tcs.Task;
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        public void OnGUI()
        {
            if (!needLogIn)
                return;

            // Clearing the flag first makes each Connect start exactly one login request.
            needLogIn = false;

            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");

            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }
        
        private void AuthCallback(ILoginResult result) {
            if (FB.IsLoggedIn) {
                var aToken = AccessToken.CurrentAccessToken;
                Debugger.Log(aToken.UserId, DebugType.Main);
                foreach (string perm in aToken.Permissions) {
                    Debugger.Log(perm, DebugType.Main);
                }
            } 
            else {
                Debugger.Log("User cancelled login", DebugType.Main);
            }
            // Completes the task whether login succeeded or not, so callers inspect the result.
            // Connect must have run first, since it creates this completion source.
            this.taskCompletion.SetResult(result);
        }

        public Task<ILoginResult> Connect()
        {
            this.needLogIn = true;
            this.taskCompletion = new TaskCompletionSource<ILoginResult>();
            return this.taskCompletion.Task;
        }
        
    }
}
