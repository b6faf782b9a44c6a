/*
 * Hands the boost tutorial to the BoostTutorialController singleton, passing this trigger along.
 */
using DeadlyRun.Tutorial.Controllers;

namespace DeadlyRun.Tutorial.Triggers
{
    public class BoostTutorial : TutorialTrigger
    {
        protected override void StartTutorial()
        {
            BoostTutorialController.Instance.ShowBoostTutorial(this);
        }
    }
}
