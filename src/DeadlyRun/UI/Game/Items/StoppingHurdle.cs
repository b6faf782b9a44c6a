/*
 * Makes a matching player fall on contact by sending a FallCommand. Leaving the trigger does
 * nothing.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;

namespace DeadlyRun.UI.Game.Items
{
    public class StoppingHurdle : InteractableWithPlayer
    {
        protected override void OnCollideWithPlayer(PlayerController player)
        {
            player.HandleCommand(new FallCommand(true));
        }

        protected override void OnEndCollideWithPlayer(PlayerController player)
        {
        }
    }
}
