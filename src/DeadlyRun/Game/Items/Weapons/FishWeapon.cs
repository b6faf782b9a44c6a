using System;
using System.Linq;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// A rotten fish in the face of every rival still racing: each one falls, unless immortal; a
    /// shield takes the blow instead and is spent.
    /// </summary>
    public class FishWeapon : Weapon, IDamagingWeapon
    {
        public event Action<int, int, PlayerItemType> HitPlayer = delegate { };

        public override PlayerItemType Type => PlayerItemType.Fish;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            photonView.RPC("ThrowFish", PhotonTargets.All, player.photonView.viewID);
        }

        [PunRPC]
        void ThrowFish(int ownerId)
        {
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            // Every client hits the players it controls.
            foreach (var player in FindObjectsOfType<PlayerController>().Where(player =>
                player.IsControlledLocally && player != owner && player.CurrentState.StateType != StateType.FinishState))
            {
                player.HitBy(this);
            }
            if (photonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }

        public override void OnHittedWith(PlayerController player)
        {
            if (player.HasImmortality)
                return;

            player.HandleCommand(new FallCommand(false));
            player.PrepareForHit(this);
            HitPlayer(owner.photonView.viewID, player.photonView.viewID, Type);
        }

        public override void OnInteractWithPlayer(PlayerController player)
        {
            if (player.HasShield)
                player.HandleCommand(new FallCommand(false));
        }
    }
}
