/*
 * InternalUse runs on the user's side: it finds the ground under the drop point and broadcasts
 * Drop, which on every client sets the owner, the position and the collider width. OnHittedWith
 * then applies a SpeedModifier to a rival and records it in slowed, and OnTriggerExit2D takes that
 * same modifier off again.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.Modifiers;
using DeadlyRun.UI.Game.Items;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// Bricks thrown on the ground LegoDistance behind the owner, LegoWidth wide: a rival running
    /// over them is slowed by the owner's LegoDeceleration percent until it is past them. Each
    /// rival is hit once; shielded and immortal ones run over unharmed.
    /// </summary>
    public class LegoWeapon : Weapon, IDamagingWeapon
    {
        /// <summary>
        /// Arguments: the owner's view id, the hit player's view id, and the item type.
        /// </summary>
        public event Action<int, int, PlayerItemType> HitPlayer = delegate { };

        /// <summary>
        /// Holds the exact modifier each rival got, so that instance can be removed on exit.
        /// Entries are never removed here, so the ContainsKey check keeps each rival to one slow
        /// for this brick's life.
        /// </summary>
        readonly Dictionary<PlayerController, SpeedModifier> slowed = new Dictionary<PlayerController, SpeedModifier>();

        public override PlayerItemType Type => PlayerItemType.Lego;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            player.HandleCommand(new ThrowBackCommand());
            player.OnItemUse(Type);
            // The drop point is LegoDistance units toward negative x from the owner.
            var position = player.position + Vector3.left * AppConfig.GameConfig.LegoDistance;
            // Casts 20 units down from one unit above the drop point, against the platform layer
            // only; with no hit, the brick keeps the owner's height.
            var ground = Physics2D.Raycast(position + Vector3.up, Vector3.down, 20, 1 << LayerMask.NameToLayer(GlobalConst.PLATFORM_LAYER));
            if (ground)
                position.y = ground.point.y;
            // The position is computed once and sent to all clients, this one included, so every
            // copy places the brick at the same point.
            photonView.RPC("Drop", PhotonTargets.All, player.photonView.viewID, position);
        }

        [PunRPC]
        void Drop(int ownerId, Vector3 position)
        {
            // Each client finds the owner from the sent view id; OnHittedWith needs it to skip the
            // owner and to read LegoDeceleration.
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            transform.position = position;
            var box = GetComponent<BoxCollider2D>();
            // Only the width changes; the collider's height stays as set on the object.
            box.size = new Vector2(AppConfig.GameConfig.LegoWidth, box.size.y);
        }

        public override void OnHittedWith(PlayerController player)
        {
            if (player == owner || player.HasImmortality || slowed.ContainsKey(player))
                return;

            // The owner's value is used, not the rival's: LegoDeceleration 30 gives 1 - 30/100 =
            // 0.7.
            var modifier = new SpeedModifier { Multiplier = 1f - owner.Values.Get(PlayerParam.LegoDeceleration) / 100f };
            slowed[player] = modifier;
            player.ApplyModifier(modifier);
            player.PrepareForHit(this);
            // Raised once per rival, after the modifier is applied.
            HitPlayer(owner.photonView.viewID, player.photonView.viewID, Type);
        }

        public override void OnInteractWithPlayer(PlayerController player)
        {}

        [UsedImplicitly]
        private void OnTriggerExit2D(Collider2D otherCollider)
        {
            var body = otherCollider.GetComponent<PlayerColliderRoleContainer>();
            SpeedModifier modifier;
            // Only a slowed rival has a modifier to remove; other colliders and players who were
            // not slowed are ignored.
            if (body != null && slowed.TryGetValue(body.Player, out modifier))
                body.Player.RemoveModifier(modifier);
        }
    }
}
