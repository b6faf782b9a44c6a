/*
 * Shows one incoming message as a banner that slides in, stays for the message's duration, then
 * slides out and destroys itself. SetMessage must run before Start, because Start schedules the
 * hide with the duration SetMessage copies. The hide can also come from the controller's
 * HideNotification event, from the message's own accept or discard events, or from the Accept and
 * Discard buttons.
 */
using System;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    public class PlayFabNotification : MonoBehaviour
    {
        [SerializeField]
        private float messageTime = 3f;

        [SerializeField]
        private float animationTime = 0.5f;

        [SerializeField] 
        private Text text;

        [SerializeField] 
        private GameObject noButton;
        
        private bool isHiding = false;

        private RectTransform rectTransform;
        
        private PlayFabMessage message;
        public void SetMessage(PlayFabMessage message)
        {
            this.message = message;

            text.text = message.Text;
            
            GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.HideNotification += this.Hide;

            messageTime = message.NotificationDuration;
            
            // Action messages get no "no" button; any other message is treated as an
            // IVerifyMessage, so its resolution, including a timeout, also closes the banner.
            if (message is IActionMessage)
            {
                noButton.SetActive(false);
            }
            else
            {
                ((IVerifyMessage)message).OnDiscard += this.Hide;
                ((IVerifyMessage)message).OnAccept += this.Hide;
            }
        }
        
        [UsedImplicitly]
        private void Start()
        {
            rectTransform = (RectTransform)transform;

            // With a height of 100, the banner starts at y 50, just above its anchor, and slides
            // to y -50 over animationTime.
            rectTransform.anchoredPosition = new Vector2(0, rectTransform.rect.height / 2);
            rectTransform.DOAnchorPos(new Vector2(0, -rectTransform.rect.height / 2), animationTime);
            
            DOVirtual.DelayedCall(messageTime, Hide);
        }
        
        [UsedImplicitly]
        public async void Accept()
        {
            if (!isHiding)
            {
                // Hiding first sets isHiding, so the OnAccept event raised inside Accept re-enters
                // Hide and returns at once.
                Hide();
                if(message is IVerifyMessage)
                    await ((IVerifyMessage)message).Accept();
            }
        }

        private void Hide()
        {
            // The timer, events and buttons can all call Hide, and this flag makes only the first
            // call animate and destroy.
            if (isHiding)
                return;
            
            isHiding = true;
            rectTransform.DOAnchorPos(new Vector2(0, rectTransform.rect.height / 2), animationTime);
            DOVirtual.DelayedCall(animationTime, () => Destroy(gameObject));
        }

        [UsedImplicitly]
        public async void Discard()
        {
            if (isHiding)
                return;
            
            Hide();
            if(message is IVerifyMessage)
                await ((IVerifyMessage)message).Denial();
        }
        
        [UsedImplicitly]
        private void OnDestroy()
        {
            // Unsubscribing keeps the global controller from calling Hide on a destroyed object.
            GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.HideNotification -= this.Hide;
        }
    }
}
