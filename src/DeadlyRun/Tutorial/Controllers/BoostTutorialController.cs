/*
 * Runs the boost tutorial scene: Start hides the weapon button, records the tutorial start on the
 * profile and begins the shared race setup, which calls Subscribe once the local player exists.
 * When a trigger calls ShowBoostTutorial, the screen dims, the run button moves onto the tutorial
 * canvas and a hint prefab appears. The next ground speed change ends the trigger and restores the
 * layout. If the speed already changed before the trigger fired, the tutorial is skipped.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Game.Items;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Controllers
{
    public class BoostTutorialController : TutorialController
    {
        private const string TutorialCanvas = "TutorialCanvas";
        private const string BoostButton = "RunButton";
        private const string Canvas = "Canvas";

        [EditorAssigned]
        [SerializeField]
        private GameObject BoostTutorialPrefab;


        private GameObject currentTutor;
        /// <summary>
        /// Set by the local player's first ground speed change; once true, ShowBoostTutorial ends
        /// triggers at once.
        /// </summary>
        private bool alreadyEaten;

        public static BoostTutorialController Instance { get { return TutorialController.instance as BoostTutorialController; } }

        [UsedImplicitly]
        private void Start()
        {
            ShowWeaponButton(false);

            Core.Players.Profile.Tutorial.OnBoostTutorialStart();

            StartCoroutine(RaceStart());
        }

        private void PlayerControllerOnGroundSpeedChanged(Vector3 speed)
        {
            alreadyEaten = true;
        }

        protected override void Subscribe(PlayerController playerController)
        {
            playerController.GroundSpeedChanged +=
                PlayerControllerOnGroundSpeedChanged;
        }

        public void ShowBoostTutorial(Triggers.TutorialTrigger trigger)
        {
            if (alreadyEaten)
            {
                trigger.End();

                return;
            }

            playerController.GroundSpeedChanged +=
                (speed) => OnBoostUsed(trigger);

            FadeIn();

            Move(BoostButton, TutorialCanvas);

            // Gives the player one Nutrition item when the stomach is empty, so there is something
            // to boost with during the hint.
            if (playerController.Stomach.Count == 0)
            {
                playerController.Stomach.Add(new Nutrition(), false);
            }

            currentTutor = Instantiate(BoostTutorialPrefab);
            currentTutor.transform.SetParent(
                GameObject.Find(TutorialCanvas).transform, false);
        }

        private void OnBoostUsed(Triggers.TutorialTrigger trigger)
        {
            // The lambda added in ShowBoostTutorial is never removed, so this guard makes later
            // speed changes do nothing once the trigger has ended.
            if (!trigger.Started)
                return;

            trigger.End();

            Move(BoostButton, Canvas);

            FadeOut();

            Destroy(currentTutor);
        }
    }
}
