/*
 * Confirmation window for a Facebook account: confirming stores the Facebook token in local
 * storage, closes the window and soft-resets the app, and cancelling invokes the discard callback
 * and closes.
 */
using System;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tutorial;
using Facebook.Unity;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class OldFbAccountWindow : Window
    {
        [SerializeField]
        private Button noButtom;

        [SerializeField]
        private Button yesButtom;
        private FacebookWindow parentWindow;
        private AccessToken token;
        private Action onSuccess;
        private Action onDiscard;

        public void Init(FacebookWindow parentWindow, AccessToken token, Action success, Action discard, bool alignCenter = false)
        {
            if(alignCenter)
            {
                ((RectTransform)transform).anchoredPosition = Vector2.zero;
            }

            // Init re-enables both buttons because Load disables them.
            yesButtom.interactable = true;
            noButtom.interactable = true;

            this.token = token;
            onSuccess = success;
            onDiscard = discard;
        }

        [UsedImplicitly]
        public void OnCancelClick()
        {
            // The discard callback is optional; when Init got null, the window only closes.
            onDiscard?.Invoke();
            Close();
        }

        [UsedImplicitly]
        public async void Load()
        {
            // Both buttons are disabled first so the choice cannot be sent twice before the reset.
            yesButtom.interactable = false;
            noButtom.interactable = false;

            PlayFabDataTools.SetFacebookTokenToLocalStorage(token);

            Close();

            // The reset runs after the token is stored, so the restarted flow can read it from
            // local storage.
            AppController.SoftReset();
        }
    }
}
