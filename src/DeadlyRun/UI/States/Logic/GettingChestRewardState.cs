/*
 * Blocks PlayFab pop-ups while a chest reward is being collected, and turns them back on when the
 * state is left. This keeps pop-ups from appearing over the reward flow.
 */
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States.Logic
{
    public class GettingChestRewardState : ScreenState
    {
        protected override void StartState()
        {
            GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.CanShowPopUps = false;
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.CanShowPopUps = true;
        }
    }
}
