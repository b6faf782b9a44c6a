/*
 * Base for networked pickups that a player collects on contact and that come back after a short
 * delay. The client of the colliding player asks every client to collect the pickup. The first
 * collect sets IsConsumed, fires OnPickUp and runs the subclass Action. The owner then schedules a
 * respawn RPC, and the pickup becomes available again 0.35 seconds after the pop-up animation
 * starts.
 */
using System;
using System.Linq;
using DeadlyRun.Game.Players;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    public abstract class PickUp : InteractableWithPlayer
    {
        /// <summary>
        /// Seconds between a pickup and the owner's respawn RPC.
        /// </summary>
        private readonly int TimeBeforeRespawn = 1;
        public event Action OnPickUp;

        [SerializeField, EditorAssigned]
        protected Animator Animator;

        protected bool IsConsumed;

        protected override void OnCollideWithPlayer(PlayerController player)
        {
            // Only the client that controls the colliding player sends the RPC, so each touch is
            // reported once.
            if (this.IsConsumed || !player.IsControlledLocally)
            {
                return;
            }

            // AllViaServer sends the RPC through the server to every client, including the sender.
            // Every client then handles the collect through the same path.
            this.GetComponent<PhotonView>().RPC("OnCollide", PhotonTargets.AllViaServer, player.photonView.viewID);
        }

        [PunRPC]
        public void OnCollide(int playerId)
        {
            // If two players' RPCs arrive, only the first one is acted on. Later ones return here
            // until the pickup respawns.
            if (this.IsConsumed)
            {
                return;
            }

            this.IsConsumed = true;
            this.OnPickUp?.Invoke();
            var target = this.GetTargetByViewId(playerId);
            if (target != null)
            {
                this.Action(target);
            }

            this.Animator.SetTrigger("PickUp");
            // Only the owner schedules the respawn, so the OnRespawn RPC is sent once.
            if (this.GetComponent<PhotonView>().isMine)
            {
                DOVirtual.DelayedCall(this.TimeBeforeRespawn, () => { this.GetComponent<PhotonView>().RPC("OnRespawn", PhotonTargets.AllViaServer); });
            }
        }

        [PunRPC]
        public void OnRespawn()
        {
            this.Animator.SetTrigger("PopUp");
            // IsConsumed stays true for another 0.35 seconds after the PopUp trigger, so the
            // pickup cannot be collected during its appear animation.
            DOVirtual.DelayedCall(0.35f, () => this.IsConsumed = false);
        }

        protected abstract void Action(PlayerController player);

        protected PlayerController GetTargetByViewId(int id)
        {
            var players = FindObjectsOfType<PlayerController>();
            // Returns null if no player has that view id, for example after a disconnect. OnCollide
            // then skips Action, and the pickup still respawns.
            return players.FirstOrDefault(controller => controller.GetComponent<PhotonView>().viewID == id);
        }

        protected override void OnEndCollideWithPlayer(PlayerController player)
        {
        }
    }
}
