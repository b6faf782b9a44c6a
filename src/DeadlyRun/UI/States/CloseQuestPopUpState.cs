/*
 * Shows the quest close confirmation and connects the static Action to its OK button while the
 * state is active.
 */
using System;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.UI.States
{
    public class CloseQuestPopUpState : ModalWindowScreen
    {
        protected override bool resetTriggers => false;

        /// <summary>
        /// The caller sets this before triggering the popup; it is read at entry to subscribe and
        /// at exit to unsubscribe.
        /// </summary>
        public static Action Action { get; set; }

        protected override Window InitWindow()
        {
            var window = MenuFlowController.ShowQuestClosePopUp();
            window.OkClicked += Action;
            return window;
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            (Window as OkCancelWindow).OkClicked -= Action;
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }

}
