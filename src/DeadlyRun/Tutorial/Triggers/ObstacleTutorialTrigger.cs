/*
 * Starts the obstacle tutorial on the JumpTutorialController singleton, handing it this trigger
 * and the controlDelay set in the inspector, which is zero by default.
 */
using DeadlyRun.Tutorial.Controllers;
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class ObstacleTutorialTrigger : TutorialTrigger
    {
        [SerializeField] private float controlDelay = 0;

        protected override void StartTutorial()
        {
            JumpTutorialController.Instance.ObstacleTutorial(this, controlDelay);
        }
    }
}
