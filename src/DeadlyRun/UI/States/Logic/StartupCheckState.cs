/*
 * Runs the first checks at launch, after clearing local player values. A player who has not
 * finished the race tutorial is sent into the next tutorial level after a short delay. Everyone
 * else sees the screen fade in, after which the splash is removed and the music starts. In both
 * cases loading is reported complete 0.1 s later.
 */
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Utils;
using DG.Tweening;

namespace DeadlyRun.UI.States.Logic
{
    public class StartupCheckState : ScreenState
    {
        protected override async void StartState()
        {
            LocalPlayerValues.CleanUp();

            if (!Profile.Tutorial.IsRaceTutorialComplete)
            {
                // The true argument runs the 0.5 s delay on unscaled time.
                DOVirtual.DelayedCall(0.5f, TutorialRace, true);
                MenuFlowController.MenuStateMachine.SetTutorialRace(true);
            }
            else
            {
                Fader.FadeIn(() =>
                {
                    Fader.RemoveSplash();
                    GameGlobalMonoBehaviour<MixerSettings>.Instance.StartMusic();
                });
                MenuFlowController.MenuStateMachine.SetTutorialRace(false);
            }

            // At 0.1 s this fires before the 0.5 s tutorial load above.
            DOVirtual.DelayedCall(0.1f, MenuFlowController.MenuStateMachine.LoadingComplete, true);
        }

        private void TutorialRace() => MenuSceneController.LoadTutorialLevel(Profile.Tutorial.GetNextTutorialLevel());
    }
}
