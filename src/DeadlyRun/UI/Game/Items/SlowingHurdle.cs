/*
 * Applies a speed modifier while a matching player is inside the trigger and removes it when the
 * player leaves.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Modifiers;
using JetBrains.Annotations;

namespace DeadlyRun.UI.Game.Items
{
    public class SlowingHurdle : InteractableWithPlayer
    {
        [EditorAssigned]
        public SpeedModifier Modifier;

        protected override void OnCollideWithPlayer(PlayerController player)
        {
            // The same Modifier instance is applied here and removed on exit. Enter and exit must
            // stay paired.
            player.ApplyModifier(this.Modifier);
        }

        protected override void OnEndCollideWithPlayer(PlayerController player)
        {
            player.RemoveModifier(this.Modifier);
        }
    }
}
