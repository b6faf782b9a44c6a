/*
 * Arms an existing tutorial bot and ends at once. It finds the bot whose TutorialBotIdentificator
 * Id equals botNum, makes its AI controller ignore the shoot variable, and gives it the configured
 * weapon with None in the second slot.
 */
using System.Linq;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.UI.Game;
using Utils;

namespace DeadlyRun.Tutorial.Triggers
{
    public class BotAttackTrigger : TutorialTrigger
    {
        protected override bool timeScale => false;

        public int botNum;
        public PlayerItemType weapon;
        
        protected override void StartTutorial()
        {
            // First throws if no TutorialBotIdentificator in the scene carries botNum.
            var controller = FindObjectsOfType<TutorialBotIdentificator>()
               .First(x => x.Id == botNum).GetComponent<PlayerAIController>();

            controller.IgnorShootVariable = true;
            controller.weapons = new Tuple<PlayerItemType, PlayerItemType>(weapon,PlayerItemType.None);


            End();
        }
    }
}
