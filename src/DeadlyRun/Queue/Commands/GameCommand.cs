/*
 * Base for commands needing the game scene controller, which Inject stores before the queue calls
 * Start.
 */
using DeadlyRun.UI.Game;

namespace DeadlyRun.Queue.Commands
{
    public class GameCommand : SimpleCommand, IInjectable<GameSceneController>
    {
        protected GameSceneController GameController;

        public void Inject(GameSceneController arg)
        {
            GameController = arg;
        }
    }
}
