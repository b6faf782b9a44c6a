/*
 * Animator state that, on entry, forces the menu flow out of the daily reward path. It marks the
 * tutorial daily reward as given, passes false to DeailyRewardIsFirst and clears the return to
 * level selection on the menu state machine.
 */
using DeadlyRun.Controllers;
using DeadlyRun.Core.Players;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.States.MainMenu
{
    public class ForceMainMenu : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Profile.Tutorial.OnTutorialDaylyRewardGiven();
            MenuFlowController.Instance.MenuStateMachine.DeailyRewardIsFirst(false);
            MenuFlowController.Instance.MenuStateMachine.ResetReturnToLevelSelection();
        }
    }
}
