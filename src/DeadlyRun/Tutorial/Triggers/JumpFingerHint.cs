/*
 * Finishes and hides its finger hint when the local player's collider leaves this trigger.
 * Colliders without a PlayerController, and those of other players, are ignored.
 */
using DeadlyRun.Game.Players;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class JumpFingerHint : FingerHint
    {
        [UsedImplicitly]
        public void OnTriggerExit2D(Collider2D collision)
        {
            var player = collision.gameObject.GetComponent<PlayerController>();

            if (player != null && player.IsControlledByLocalPlayer)
            {
                FinishTutorial();
            }
        }
    }
}
