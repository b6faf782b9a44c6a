/*
 * Base for level objects that react when a player's 2D collider enters or leaves their trigger. It
 * filters out any collider that is not a player or whose role does not match, then calls the
 * subclass hooks.
 */
using DeadlyRun.Game.Players;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    public abstract class InteractableWithPlayer : MonoBehaviour
    {
        /// <summary>
        /// Bit flags: an object reacts to a collider when its role shares at least one flag with
        /// this value. Zero matches nothing.
        /// </summary>
        public PlayerColliderRole CollideWith;
        protected abstract void OnCollideWithPlayer(PlayerController player);

        protected abstract void OnEndCollideWithPlayer(PlayerController player);

        [UsedImplicitly]
        private void OnTriggerEnter2D(Collider2D anotherCollider)
        {
            // Colliders without a PlayerColliderRoleContainer, such as non-player objects, are
            // ignored.
            var collider = anotherCollider.GetComponent<PlayerColliderRoleContainer>();
            if (collider == null)
            {
                return;
            }

            if ((collider.Role & this.CollideWith) == 0)
            {
                return;
            }

            this.OnCollideWithPlayer(collider.Player);
        }

        [UsedImplicitly]
        private void OnTriggerExit2D(Collider2D anotherCollider)
        {
            // Uses the same filter as on enter, so enter and end hooks are called for the same set
            // of colliders.
            var collider = anotherCollider.GetComponent<PlayerColliderRoleContainer>();
            if (collider == null)
            {
                return;
            }

            if ((collider.Role & this.CollideWith) == 0)
            {
                return;
            }

            this.OnEndCollideWithPlayer(collider.Player);
        }
    }
}
