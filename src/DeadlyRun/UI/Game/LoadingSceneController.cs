/*
 * Loading screen. It waits for the internet check, then loads the profile and fades into the
 * MainMenu scene, or shows a no-connection window.
 */
using System;
using DeadlyRun.Assets.Source.Base.Utils;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace DeadlyRun.UI.Game
{
    public class LoadingSceneController : MonoBehaviour
    {
        [UsedImplicitly]
        public void Start()
        {
            // Without an InternetChecker instance, nothing further happens on this screen.
            if (SingletonMonoBehaviour<InternetChecker>.Instance != null)
                SingletonMonoBehaviour<InternetChecker>.Instance.InternetAvailable += OnInternetChecked;
        }

        private async void OnInternetChecked(bool available)
        {
            // Unsubscribes first so the check is handled only once.
            SingletonMonoBehaviour<InternetChecker>.Instance.InternetAvailable -= OnInternetChecked;
            Debug.Log($"Internet availability: {available}");

            if (available)
            {
                LoadProfile();
            }
            else
            {
                LoadingErrorWindow.Instance.ShowNoInternetConnection();
            }
        }
        
        private async void LoadProfile()
        {
            // AfterLoad is passed as the completion callback. Profile.Subscribe runs after the
            // awaited load.
            await Profile.Load(AfterLoad);
            Profile.Subscribe();
        }

        private void AfterLoad()
        {
            Fader.FadeOut(() => { SceneManager.LoadScene("MainMenu"); });
        }
    }
}
