/*
 * Starts the jumper tutorial scene by hiding the weapon button, recording the tutorial start on
 * the profile and running the shared race setup, with no hint logic of its own.
 */
using DeadlyRun.Game.Items.PlayerItems;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Controllers
{
    public class JumperTutorialController : TutorialController
    {
        private GameObject currentTutor;
        private bool alreadyEaten;

        public static JumperTutorialController Instance
        {
            get { return TutorialController.instance as JumperTutorialController; }
        }

        [UsedImplicitly]
        private void Start()
        {
            ShowWeaponButton(false);

            Core.Players.Profile.Tutorial.OnJumperTutorialStart();

            StartCoroutine(RaceStart());
        }
    }
}
