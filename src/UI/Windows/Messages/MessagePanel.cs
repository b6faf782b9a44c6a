/*
 * UI row for one PlayFab message. Init shows the message text, wires the remove button to deny the
 * message, and listens for the message being accepted or discarded. Either outcome shrinks the
 * panel, notifies OnDestroyAction and destroys the object a little later. OnDestroy detaches those
 * listeners.
 */
using System;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.UI.States;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Windows.Messages
{
    public class MessagePanel : MonoBehaviour
    {
        public event Action<MessagePanel> OnDestroyAction;
        [SerializeField]
        private Text text;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Transform removeButton;
        private PlayFabMessage message;

        public void Init(PlayFabMessage message)
        {
            this.message = message;
            text.text = message.Text;
            // The accept and discard handlers go through IVerifyMessage casts, so the message must
            // implement that interface for them to attach.
            removeButton.GetComponent<Button>().onClick.AddListener(Remove);
            (message as IVerifyMessage).OnAccept += DestroyPanel;
            (message as IVerifyMessage).OnDiscard += DestroyPanel;
        }



        private void DestroyPanel()
        {
            transform.DOScale(Vector3.zero, 0.5f);
            // The object is destroyed 1.5 s later, after the 0.5 s shrink, but listeners are
            // notified at once.
            DOVirtual.DelayedCall(1.5f, () => Destroy(gameObject));
            OnDestroyAction?.Invoke(this);
        }

        private async void Remove()
        {
            await (message as IVerifyMessage).Denial();
        }

        public void OnClick()
        {
            // Stores the message in a static field on the popup state before asking the menu to
            // show the popup.
            MessagePopUpState.Message = message;
            MenuFlowController.Instance.MenuStateMachine.ShowMessagePopUp();
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            (message as IVerifyMessage).OnAccept -= DestroyPanel;
            (message as IVerifyMessage).OnDiscard -= DestroyPanel;
        }
    }
}
