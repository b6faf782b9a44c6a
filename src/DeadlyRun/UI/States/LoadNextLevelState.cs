/*
 * Runs the same exit sequence as LoadMenuState, but after the fade-out it asks the menu flow
 * controller to start the next race instead of loading the menu.
 */
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.UI.States
{
    public class LoadNextLevelState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetAutoLoadNextLevel(false);
            Time.timeScale = 1;

            global::Utils.SingletonMonoBehaviour<Game.GameSceneController>.Instance.CompleteRace();
            Fader.FadeOut(() =>
            {
                // The controller is fetched again inside the callback, which runs after the fade
                // rather than during state entry.
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.TryToStartRace(false);
            });
        }

        [UsedImplicitly]
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
