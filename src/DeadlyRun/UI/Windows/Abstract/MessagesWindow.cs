/*
 * Lists the player's storable incoming messages as instantiated panels under a container, toggling
 * a "no messages" text and a spinner. If the incoming-message data is not loaded yet, Start shows
 * the spinner and defers to Init through the loaded event. Init builds panels for the already
 * stored messages and subscribes AddMessage to new arrivals. Each panel reports its own
 * destruction back so the local list stays in step with what is on screen.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.PlayFabIntegration;
using JetBrains.Annotations;
using UI.Windows.Messages;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class MessagesWindow : Window
    {
        [SerializeField]
        private MessagePanel messagePanel;

        [SerializeField]
        private Transform container;

        [SerializeField]
        private GameObject noMessagesText;

        [SerializeField]
        private GameObject spiner;

        /// <summary>
        /// Panels currently shown; it is used to detect when the last one is gone and to
        /// unsubscribe from each on destroy.
        /// </summary>
        private List<MessagePanel> messages;

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            messages = new List<MessagePanel>();

            // Init needs the stored message list, so it only runs once loading has finished,
            // either now or when the loaded event fires.
            if(!PlayFabListeningController.Incoming.IncomingMessagesLoaded)
            {
                spiner.SetActive(true);
                PlayFabListeningController.Incoming.OnIncomingMessagesLoaded += Init;
            }
            else Init();
        }

        private void AddMessage(PlayFabIntegration.PlayFabMessaging.PlayFabMessage message)
        {
            // Non-storable messages get no panel, and the "no messages" state is left as it was.
            if(!message.Storable)
                return;

            noMessagesText.SetActive(false);

            GameObject panel = Object.Instantiate(this.messagePanel.gameObject);
            MessagePanel messagePanel = panel.GetComponent<MessagePanel>();
            messagePanel.Init(message);
            // Subscribing here lets OnDestroyPanel drop the panel from the list and show the empty
            // text once the count reaches zero.
            messagePanel.OnDestroyAction += OnDestroyPanel;
            messages.Add(messagePanel);
            // The local position and scale are reset after reparenting so the panel sits at the
            // container origin at unit scale.
            panel.transform.SetParent(container);
            panel.transform.localPosition = Vector3.zero;
            panel.transform.localScale = Vector3.one;
        }

        private void OnDestroyPanel(MessagePanel sender)
        {
            messages.Remove(sender);

            if(messages.Count == 0)
            {
                noMessagesText.SetActive(true);
            }
        }

        private void Init()
        {
            spiner.SetActive(false);

            // Subscribing before the stored messages are read means later arrivals also become
            // panels.
            PlayFabListeningController.Incoming.OnIncomingMessage += AddMessage;
            List<PlayFabIntegration.PlayFabMessaging.PlayFabMessage> storableIncomingMessages = PlayFabListeningController.Incoming.StorableIncomingMessages;
            if(storableIncomingMessages.Count > 0)
            {
                foreach(PlayFabIntegration.PlayFabMessaging.PlayFabMessage storableIncomingMessage in storableIncomingMessages)
                {
                    AddMessage(storableIncomingMessage);
                }

                // Called only when at least one stored message was turned into a panel; with an
                // empty list the empty text is shown instead.
                PlayFabListeningController.Incoming.OnMessagesReadedAction();
            }
            else noMessagesText.SetActive(true);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Both handlers are removed whichever branch Start took; removing a handler that was
            // never added has no effect.
            PlayFabListeningController.Incoming.OnIncomingMessagesLoaded -= Init;
            PlayFabListeningController.Incoming.OnIncomingMessage -= AddMessage;

            foreach(MessagePanel message in messages)
            {
                message.OnDestroyAction -= OnDestroyPanel;
            }
        }
    }
}
