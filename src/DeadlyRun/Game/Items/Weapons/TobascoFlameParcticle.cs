/*
 * Flame particles of the tobasco weapon that knock down players they touch. A particle collision
 * looks up the touched player's PlayerController through PlayerColliderRoleContainer and passes it
 * to player.HitBy. OnHittedWith applies the effect: a flame visual, a fall, and the HitPlayer
 * event with owner and victim view ids. ignoredPlayers is the set shared with TobascoWeapon, which
 * already holds its owner.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.UI.Game.Items;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    public class TobascoFlameParcticle : Weapon, IDamagingWeapon
    {
        [SerializeField] GameObject flamePrefab;

        public event Action<int, int,PlayerItemType> HitPlayer = delegate {};

        public HashSet<PlayerController> ignoredPlayers;

        public override PlayerItemType Type => PlayerItemType.Tobasco;
        
        public string Name {
            get { return "TOBASCO"; }
        }
        

        #region OVERRIDES

        public override void OnHittedWith(PlayerController player)
        {
            // ignoredPlayers is null until TobascoWeapon.StartTobasco assigns its own set, so
            // these checks depend on that call having run.
            if (ignoredPlayers.Contains(player))
                return;
            if (player == owner)
                return;
            if (player.HasImmortality)
                return;
           
            
            player.AddVisualEffect(flamePrefab);
            player.HandleCommand(new FallCommand(false));
            player.PrepareForHit(this);
            HitPlayer(owner.photonView.viewID, player.photonView.viewID, Type);
            // Adding the victim to the shared set makes later collisions return early in
            // OnParticleCollision, so each player is hit at most once per use.
            ignoredPlayers.Add( player );
        }

        public override void OnInteractWithPlayer(PlayerController player)
        {}

        #endregion

        #region EVENT HANDLERS


        [UsedImplicitly]
        private void OnParticleCollision( GameObject otherObject )
        {
            var player = otherObject.GetComponent<PlayerColliderRoleContainer>().PlayerHandler.playerController;

            if (ignoredPlayers.Contains(player))
                return;

            player.HitBy( this );
        }

        #endregion
    }
}
