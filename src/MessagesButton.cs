/*
 * Shows a mail icon while any storable incoming message exists and an attention icon while there
 * are new ones, and hides the whole button when friends are disabled. Start runs Init at once, or
 * later when the incoming messages finish loading. Init and later message arrivals hook each
 * verification message's accept and discard events so the icons refresh; OnDestroy removes every
 * one of these subscriptions.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

public class MessagesButton : MonoBehaviour
{
    [SerializeField] private GameObject mailIcon;
    [SerializeField] private GameObject atantionIcon;

    [UsedImplicitly]
    void Start()
    {
        if (!Profile.Tutorial.IsFriendsEnabled)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!PlayFabListeningController.Incoming.IncomingMessagesLoaded)
        {
            //если ещё не загрузились входящие сообщения
            PlayFabListeningController.Incoming.OnIncomingMessagesLoaded += Init;
            return;
        }

        Init();
    }

    private void Init()
    {
        // Accepting or discarding a verification message changes the icons, so each one already
        // stored is hooked.
        foreach (var message in PlayFabListeningController.Incoming.StorableIncomingMessages)
        {
            var verified = message as IVerifyMessage;
            if (verified == null)
                continue;

            verified.OnAccept += UpdateIcon;
            verified.OnDiscard += UpdateIcon;
        }

        UpdateIcon();

        PlayFabListeningController.Incoming.OnIncomingMessage += UpdateIcon;
        PlayFabListeningController.Incoming.OnMessagesReaded += UpdateIcon;
    }

    private void UpdateIcon()
    {
        atantionIcon.SetActive(PlayFabListeningController.Incoming.IsNewMessages);
        mailIcon.SetActive(PlayFabListeningController.Incoming.StorableIncomingMessages.Count > 0);
    }

    /// <summary>
    /// Used by events whose delegate takes a message. Non-storable messages leave the icons alone,
    /// and a new verification message is hooked like the ones found in Init.
    /// </summary>
    private void UpdateIcon(PlayFabMessage message)
    {
        if (message.Storable)
        {
            UpdateIcon();

            var verified = message as IVerifyMessage;
            if (verified != null)
            {
                verified.OnAccept += UpdateIcon;
                verified.OnDiscard += UpdateIcon;
            }
        }
    }

    public void OnClick()
    {
        if (DeadlyRun.Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsHudBlocked) 
            return;

        GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnMessagesClicked();
    }

    [UsedImplicitly]
    private void OnDestroy()
    {
        if (PlayFabListeningController.Incoming != null)
        {
            // Init's subscription is removed too, in case the loaded event never fired.
            PlayFabListeningController.Incoming.OnIncomingMessagesLoaded -= Init;

            PlayFabListeningController.Incoming.OnIncomingMessage -= UpdateIcon;
            PlayFabListeningController.Incoming.OnMessagesReaded -= UpdateIcon;

            //разрегистрируем сообщения с верификациями

            foreach (var message in PlayFabListeningController.Incoming.StorableIncomingMessages)
            {
                var verified = message as IVerifyMessage;
                if (verified == null)
                    continue;

                verified.OnAccept -= UpdateIcon;
                verified.OnDiscard -= UpdateIcon;
            }
        }
    }
}
