/*
 * Idle state between popups that tracks whether one is open and announces changes through static
 * events. Leaving it sets PopupShown and fires OnPopupOpened; re-entering it clears PopupShown and
 * fires OnPopupClosed. The static PopupShowed flag makes each event fire only when the open state
 * actually changes.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class PopupDefaultState : ScreenState
    {
        public static event Action OnPopupOpened;
        public static event Action OnPopupClosed;
        public static bool PopupShowed = false;

        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.OnPopupHide();

            if (PopupShowed)
            {
                OnPopupClosed?.Invoke();
            }

            PopupShowed = false;

        }

        [UsedImplicitly]
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MenuFlowController.MenuStateMachine.OnPopupShow();

            if (!PopupShowed)
            {
                OnPopupOpened?.Invoke();
            }

            PopupShowed = true;
        }
    }
}
