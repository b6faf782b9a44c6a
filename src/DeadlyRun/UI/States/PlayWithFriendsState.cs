/*
 * Opens the play-with-friends window and sets up the next and back buttons for it, with random
 * level turned off.
 */
using DeadlyRun.UI.Windows.Abstract;
using UnityEngine;
using DeadlyRun.UI.Windows.Abstract.Menu;

namespace DeadlyRun.UI.States
{
    public class PlayWithFriendsState : WindowScreen
    {
        protected override void StartState()
        {
            // The base setup runs before the buttons are changed.
            base.StartState();

            MenuFlowController.ShowNextButton();
            MenuFlowController.ShowBackButton();

            MenuFlowController.RestoreNextButton();
            MenuFlowController.MenuStateMachine.SetRandomLevel(false);

            // Looks up the scene's NextButton directly and restores it with true.
            GameObject.FindObjectOfType<NextButton>().Restore(true);
			
        }
        protected override Window InitWindow()
        {
            // The cast expects ShowPlayWithFriendsWindow to return a FriendsWindow, which is then
            // set up with Init.
            FriendsWindow window = (FriendsWindow) MenuFlowController.ShowPlayWithFriendsWindow();
            window.Init();
            return window;
        }
    }
}
