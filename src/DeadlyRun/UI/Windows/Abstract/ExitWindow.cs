/*
 * Confirms leaving the current race. Awake shows tutorial or plain text depending on whether the
 * running race is a TutorialRace, and Exit ends the race through the menu state machine. Cancel
 * only delegates to the base window's outside-click behaviour.
 */
using System.Linq;
using DeadlyRun.Tutorial.Triggers;
using DeadlyRun.UI.Game;

namespace DeadlyRun.UI.Windows.Abstract
{
    using Core.Players;
    using JetBrains.Annotations;
    using UnityEngine;
    using Utils;

    public class ExitWindow : Window
    {
        [SerializeField]
        private GameObject simpleText;
        [SerializeField]
        private GameObject tutorialText;
        
        private bool isTutorialRace;
        
        [UsedImplicitly]
        public override void Awake()
        {
            // Read once in Awake; Exit relies on this cached flag.
            isTutorialRace = GameSceneController.Instance.Race is TutorialRace;
            simpleText.SetActive(!isTutorialRace);
            tutorialText.SetActive(isTutorialRace);
            base.Awake();
        }

        [UsedImplicitly]
        public void Cancel()
        {
            OnOutsideClick();
        }

        public override void OnOutsideClick()
        {
            // The exit pop-up state closes the window as the menu leaves it.
            base.OnOutsideClick();
        }

        [UsedImplicitly]
        public void Exit()
        {
            try
            {
                if (isTutorialRace)
                {
                    // Kills every TutorialTrigger in the scene before marking the race tutorial as
                    // skipped.
                    FindObjectsOfType<TutorialTrigger>().ToList().ForEach(x => x.Kill());

                    Profile.Tutorial.OnRaceTutorialSkip();
                }
                else
                {
                    Profile.Quests.FinishRace(4);
                }

                // Restores a slowed or paused time scale to normal before leaving; values of 1 or
                // more are left as they are.
                if (Time.timeScale < 1.0f)
                {
                    Time.timeScale = 1.0f;
                }

                // The exit notification is sent before the race-complete notification.
                MenuFlowController.Instance.MenuStateMachine.OnExitClicked();
                MenuFlowController.Instance.MenuStateMachine.OnRaceComplete();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Exception while trying to close a race by exit window");
                Debug.LogException(e);
            }
        }
    }
}
