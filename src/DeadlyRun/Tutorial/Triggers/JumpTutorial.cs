/*
 * Passes itself to StartJumpTutorial on the JumpTutorialController singleton when started.
 */
using DeadlyRun.Tutorial.Controllers;

namespace DeadlyRun.Tutorial.Triggers
{
    public class JumpTutorial : TutorialTrigger
    {
        protected override void StartTutorial()
        {
            JumpTutorialController.Instance.StartJumpTutorial(this);
        }
    }
}
