/*
 * Shows the game mode hint popup, set up with the race type that
 * MenuStateMachine.ShowGameModeHintPopUp stores just before setting the trigger.
 */
using Analytics;
using DeadlyRun.UI.Windows.Abstract;
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class GameModeHintState : ModalWindowScreen
    {
        public static RaceType raceType;

        protected override Window InitWindow()
        {
            var window = MenuFlowController.ShowGameModeHintPopUp();
            window.Init(raceType);
            return window;
        }
    }
}
