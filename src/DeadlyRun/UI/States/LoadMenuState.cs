/*
 * Leaves a race for the main menu. It turns off auto-loading of the next level, sets the time
 * scale back to normal and completes the race. Once the fade-out finishes, it loads the "MainMenu"
 * scene.
 */
using System.Security.Policy;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace DeadlyRun.UI.States
{
    public class LoadMenuState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetAutoLoadNextLevel(false);
            // Setting the scale back to 1 keeps a time scale changed during the race from carrying
            // into the fade and the menu.
            Time.timeScale = 1;
            global::Utils.SingletonMonoBehaviour<Game.GameSceneController>.Instance.CompleteRace();
            Fader.FadeOut(() =>
            {
                SceneManager.LoadScene("MainMenu");
            });
        }

        [UsedImplicitly]
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
