/*
 * Drops a mine where its user stands and sets it off when a rival comes near. InternalUse runs on
 * the user's client: it throws the player back, finds the ground below, and sends Drop to every
 * client, which sets the owner, position and radius there. Each client's Update then checks
 * distances on its own, and only the client owning the view destroys the network object.
 */
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// A mine dropped on the ground where its owner runs: it blows up as soon as a rival comes
    /// within the owner's LandMineRadius, and every rival that close falls (a shield takes the blow
    /// instead).
    /// </summary>
    public class ProximityMine : KnockDownWeapon
    {
        float radius;
        bool exploded;

        public override PlayerItemType Type => PlayerItemType.ProximityMine;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            player.HandleCommand(new ThrowBackCommand());
            var position = player.position;
            // Casts down 20 units from one unit above the player, against the platform layer only;
            // with no hit the mine keeps the player's own height.
            var ground = Physics2D.Raycast(position + Vector3.up, Vector3.down, 20, 1 << LayerMask.NameToLayer(GlobalConst.PLATFORM_LAYER));
            if (ground)
                position.y = ground.point.y;
            photonView.RPC("Drop", PhotonTargets.All, player.photonView.viewID, position);
        }

        [PunRPC]
        void Drop(int ownerId, Vector3 position)
        {
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            transform.position = position;
            radius = owner.Values.Get(PlayerParam.LandMineRadius);
        }

        [UsedImplicitly]
        private void Update()
        {
            if (owner == null || exploded)
                return;

            var near = FindObjectsOfType<PlayerController>()
                .Where(player => player != owner && (player.position - transform.position).magnitude <= radius)
                .ToList();
            if (near.Count == 0)
                return;

            // Set before the hits so that frames run before the network destroy arrives cannot
            // blow the mine up again.
            exploded = true;
            foreach (var player in near)
                player.HitBy(this);
            if (photonView.isMine)
                PhotonNetwork.Destroy(gameObject);
        }
    }
}
