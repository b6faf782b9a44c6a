/*
 * Does nothing when started, since the override is empty and never calls End.
 */
namespace DeadlyRun.Tutorial.Triggers
{
    public class GiftTutorial : TutorialTrigger
    {
        protected override void StartTutorial()
        {
        }
    }
}
