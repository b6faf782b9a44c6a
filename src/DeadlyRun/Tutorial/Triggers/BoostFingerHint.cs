/*
 * Shows the boost finger hint only when the local player's Stomach holds something and the finger
 * has not been shown yet. The player's first ground speed change then finishes it, which drops the
 * subscription and hides the finger.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Game;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Triggers
{
    public class BoostFingerHint : FingerHint
    {
        private PlayerController playerController;

        protected override void StartTutorial()
        {
            playerController = SingletonMonoBehaviour<GameSceneController>.Instance.LocalPlayer;

            // An empty Stomach or an already shown finger returns before the finger is shown or
            // the event is subscribed, so nothing later hides or finishes this hint.
            if (playerController.Stomach.Count == 0)
                return;


            if (finger.alreadyShown)
                return;

            base.StartTutorial();
            playerController.GroundSpeedChanged += OnGroundSpeedChanged;
        }

        private void OnGroundSpeedChanged(Vector3 speed)
        {
            FinishTutorial();
        }

        public override void FinishTutorial()
        {
            playerController.GroundSpeedChanged -= OnGroundSpeedChanged;
            base.FinishTutorial();
        }
    }
}
