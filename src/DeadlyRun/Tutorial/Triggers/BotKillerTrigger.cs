/*
 * Removes the tutorial bot tagged with botNum from the race and destroys its game object. The
 * complete flag makes every later start skip the removal but still call End.
 */
using System.Linq;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.UI.Game;
using Utils;

namespace DeadlyRun.Tutorial.Triggers
{
    public class BotKillerTrigger : TutorialTrigger
    {
        protected override bool timeScale => false;
        public int botNum;
        private bool complete = false;

        protected override void StartTutorial()
        {
            if (!complete)
            {
                // First throws if no TutorialBotIdentificator in the scene carries botNum.
                var controller = FindObjectsOfType<TutorialBotIdentificator>()
                    .First(x => x.Id == botNum).GetComponent<PlayerAIController>();

                // The race drops the bot before its object is destroyed.
                SingletonMonoBehaviour<GameSceneController>.Instance.Race.DestroyBotInMidGame(controller);

                Destroy(controller.gameObject);
            }

            complete = true;

            End();
        }
    }
}
