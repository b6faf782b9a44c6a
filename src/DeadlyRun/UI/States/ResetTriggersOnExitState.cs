/*
 * Clears every trigger parameter on the animator whenever the state is left.
 */
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class ResetTriggersOnExitState : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Only triggers are reset, so a trigger set but not consumed cannot fire a later
            // transition; bools, ints and floats keep their values.
            foreach (var param in animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Trigger)
                {
                    animator.ResetTrigger(param.name);
                }
            }
        }
    }
}
