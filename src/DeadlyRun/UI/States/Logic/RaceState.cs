using DeadlyRun.Core.Players.Profile;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;
using Utils;

namespace DeadlyRun.UI.States.Logic
{
    /// <summary>
    /// When leaving the race, race completion is recorded for the tutorial and the main HUD comes
    /// back.
    /// </summary>
    public class RaceState : ScreenState
    {
        [UsedImplicitly]
        public async void OnStateExit()
        {
            Tutorial.OnRaceComplete();
            SingletonMonoBehaviour<GameSceneController>.Instance.ChangeToMainHud();
        }
    }
}
