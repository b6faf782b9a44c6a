/*
 * When the race screen state is left, the tutorial records that a race was completed, and the game
 * scene switches to its main HUD.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;
using Utils;

namespace DeadlyRun.UI.States.Logic
{
    public class RaceState : ScreenState
    {
        [UsedImplicitly]
        public override async void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            Profile.Tutorial.OnRaceComplete();
            SingletonMonoBehaviour<GameSceneController>.Instance.ChangeToMainHud();
        }
    }
}
