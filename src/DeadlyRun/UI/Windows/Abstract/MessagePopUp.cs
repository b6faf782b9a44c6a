/*
 * Shows a PlayFab message's text. Accept and deny both close the popup, notify the state machine
 * and then await Accept or Denial on the message. An outside click closes without answering, and
 * back only closes.
 */
using System;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class MessagePopUp : Window
    {
        private PlayFabMessage message;

        [EditorAssigned]
        [SerializeField]
        private Text mainText;

        public void Init(PlayFabMessage message)
        {
            this.message = message;
            mainText.text = message.Text;
        }

        public async void OnSuccess()
        {
            Close();
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnOutsideClick();
            // The message must implement IVerifyMessage, or this cast throws after the popup has
            // already closed.
            await ((IVerifyMessage)message).Accept() ;
        }

        public async void OnAbort()
        {
            Close();
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnOutsideClick();
            await ((IVerifyMessage)message).Denial();
        }

        public override void OnOutsideClick()
        {
            Close();
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnOutsideClick();
        }

        public override void OnBackAction()
        {
            Close();
        }
    }
}
