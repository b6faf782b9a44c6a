/*
 * Shows PlayFab message pop-ups as children of this object and lets other code switch them off.
 * Start creates the shared incoming-message listener, and ShowMessage instantiates the assigned
 * prefab for each message that is allowed through.
 */
using System;
using DeadlyRun.Core.Players;
using DeadlyRun.PlayFabIntegration.PlayFabListning;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration {
    public class PlayFabListeningController : GameGlobalMonoBehaviour<PlayFabListeningController>{

        [SerializeField, EditorAssigned] GameObject message;

        public static bool Listen = false;

        [CanBeNull]
        public static PlayFabIncomingMessagesListener Incoming;

        private bool canShowPopUps = true;

        public bool CanShowPopUps {
            get => canShowPopUps;

            // Only a real change does anything. Switching off raises HideNotification so pop-ups
            // already on screen can close.
            set {
                if (canShowPopUps == value) return;
                canShowPopUps = value;
                if (!canShowPopUps) HideNotification?.Invoke();
            }
        }

        [CanBeNull]
        public event Action HideNotification;


        [UsedImplicitly]
        private void Start() {
            Incoming = new PlayFabIncomingMessagesListener();
        }

        public void ShowMessage(PlayFabMessage message) {
            // A message is dropped silently when friends are disabled in the tutorial profile,
            // when pop-ups are off, or when the message itself cannot show.
            if (!Profile.Tutorial.IsFriendsEnabled) return;
            if (!CanShowPopUps || !message.CanShow) return;

            Transform go = Instantiate(this.message).transform;
            // Passing false keeps the prefab's local layout rather than its world position.
            go.SetParent(transform,false);
            
            go.GetComponent<PlayFabNotification>().SetMessage(message);
        }
    }

    
}
