/*
 * Shows the unlock-weapon-slot pop-up as a modal window and hands it the static Action.
 * resetTriggers is off for this screen.
 */
using System;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States
{
    public class UnlockWeaponSlotPopUpState : ModalWindowScreen
    {
        /// <summary>
        /// Callers set this before the state is entered; being static, it keeps its value until it
        /// is overwritten.
        /// </summary>
        public static Action Action { get; set; }

        protected override bool resetTriggers => false;

        protected override Window InitWindow()
        {
            var popUp = MenuFlowController.ShowUnlockWeaponSlotPopUp();
            popUp.Init(Action);
            return popUp;
        }
    }
}
