/*
 * Idle state between modal windows. Leaving it hides the current menu window and adds a fade and
 * back button for the modal; re-entering undoes only what leaving changed. For example, with menu
 * window W current, opening the booster shop hides and stores W, and returning here shows W again
 * as the current window.
 */
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class DefaultModalWindowState : ScreenState
    {
        private Window previousWindow;
        /// <summary>
        /// One-shot static flag: when set, the next return keeps the stored window hidden and
        /// clears the flag.
        /// </summary>
        public static bool DontShowPreviousWindow;
        private bool restoreNext;
        private bool removeFade;

        protected override void StartState()
        {
            if (removeFade)
            {
                MenuFlowController.RemoveFade();
            }

            MenuFlowController.MenuStateMachine.OnModalWindowHide();

            // Nothing is stored yet, so the current window is recorded instead of being shown.
            if (previousWindow == null)
            {
                previousWindow = MenuFlowController.CurrentWindow;
            }
            else if (GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsForceToLobby || DontShowPreviousWindow)
            {
                DontShowPreviousWindow = false;
            }
            else if (previousWindow != null)
            {
                previousWindow.Show();
                previousWindow.transform.SetAsLastSibling();

                MenuFlowController.CurrentWindow = previousWindow;
                if (restoreNext)
                {
                    MenuFlowController.ShowNextButton();
                }
            }
        }

        [UsedImplicitly]
        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (animator.GetAnimatorTransitionInfo(layerIndex).IsName("ToRace"))
            {
                // Going to a race keeps the stored window unchanged and stops the next return from
                // removing the fade or showing the next button.
                removeFade = restoreNext = false;
            }
            else
            {
                MenuFlowController = GameGlobalMonoBehaviour<MenuFlowController>.Instance;
                MenuFlowController.MenuStateMachine.OnModalWindowShow();
                // ShowFade's result is kept so that StartState removes the fade only when this
                // call reported true; restoreNext does the same for the next button.
                removeFade = MenuFlowController.ShowFade();
                restoreNext = MenuFlowController.HideNextButton();
                MenuFlowController.ShowBackButton();

                previousWindow = MenuFlowController.CurrentWindow;

                previousWindow?.Hide();
            }
        }
    }
}
