/*
 * A networked tobasco power-up that sprays a swaying cone of flame from the user's mouth for the
 * TobascoDuration player value. InternalUse broadcasts StartTobasco to every client. On each
 * client, StartTobasco attaches the weapon to its owner, starts the sway and lifetime coroutines,
 * and hands its child TobascoFlameParcticle the owner and the same ignoredPlayers set. The shared
 * `active` flag ends both coroutine loops, either when the duration runs out or early through
 * ForceFinish. FlamesCoroutine removes the item, and the client that owns the photonView destroys
 * the network object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    public class TobascoWeapon : Weapon, IDamagingWeapon
    {
        const float PLUME_TIME = 0.5f;
        public event Action<int, int, PlayerItemType> HitPlayer = delegate { };

        public override PlayerItemType Type => PlayerItemType.Tobasco;
        
        bool active = false;

        /// <summary>
        /// The same set instance is given to the flame particles, so players they hit are recorded
        /// here too.
        /// </summary>
        readonly HashSet<PlayerController> ignoredPlayers = new HashSet<PlayerController>();

        [SerializeField] Vector3 MouthPosition;
        [SerializeField] TobascoSound sound;

        #region UNITY_EVENTS

        [UsedImplicitlyAttribute]
        protected override void Start()
        {
            base.Start();
            // Starts level, because HeadRotation sets absolute angles from identity.
            transform.rotation = Quaternion.identity;
            // Keeps the user out of their own flames, together with the owner check in
            // TobascoFlameParcticle.
            ignoredPlayers.Add( owner );
        }

        #endregion
        
        #region OVERRIDES

        public override void InternalUse( PlayerController player )
        {
            base.InternalUse( player );
            
            // Sending to PhotonTargets.All also runs StartTobasco on the calling client, so every
            // client sets up the same local state.
            photonView.RPC( "StartTobasco", PhotonTargets.All, player.photonView.viewID );
        }
        
        [PunRPC]
        void StartTobasco( int ownerId )
        {
            var target = GetTargetByViewId(ownerId);
            owner = target.GetComponent<PlayerController>();
            active = true;
            StartCoroutine( HeadRotation( owner ) );
            StartCoroutine( FlamesCoroutine( owner ) );
            owner.AddActiveItem( this );
            // Parenting makes the flames follow the runner; MouthPosition is then a local offset.
            transform.parent = owner.transform;
            transform.localPosition = MouthPosition;
            var flames = GetComponentInChildren<TobascoFlameParcticle>();
            flames.owner = owner;
            flames.ignoredPlayers = ignoredPlayers;
            // This only works because owner and ignoredPlayers were set on the particles just
            // above.
            flames.InternalUse( owner );
            sound.PlayStart();
        }
        
        public override void OnHittedWith( PlayerController player )
        {}
        
        public override void OnInteractWithPlayer( PlayerController player )
        {}

        public override void ForceFinish( bool causedByFall )
        {
            // Always passes causedByFall false to the base, whatever the caller passed.
            base.ForceFinish( causedByFall: false );
            // Clearing `active` makes both coroutine loops exit on their next check.
            active = false;
            owner.RemoveActiveItem( this );
        }

        #endregion

        #region COROUTINES

        /// <summary>
        /// The head sways between plus and minus TobascoSpreadAngle. Each fixed step adds
        /// TobascoRotationSpeed in the current direction and sets that absolute angle around the z
        /// axis.
        /// </summary>
        IEnumerator HeadRotation( PlayerController player )
        {
            var directionMultiplier = 1;
            var rotation = 0f;
            var activationTime = Time.time;
            while(Time.time - activationTime < player.Values.Get(PlayerParam.TobascoDuration) && active)
            {
                rotation += AppConfig.GameConfig.TobascoRotationSpeed * directionMultiplier;
                transform.GetComponent<Transform>().rotation = Quaternion.identity;
                transform.GetComponent<Transform>().Rotate( Vector3.forward, rotation );

                // The direction flips once the angle reaches the limit. With speed 2 and spread
                // 30, the angle climbs 0, 2, …, 30, then falls 28, …, -30 and climbs again.
                if( Mathf.Abs( rotation ) >= AppConfig.GameConfig.TobascoSpreadAngle )
                {
                    directionMultiplier *= -1;
                }

                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Each iteration yields one frame until TobascoDuration has passed or `active` is cleared.
        /// </summary>
        IEnumerator FlamesCoroutine( PlayerController player )
        {
            var timeOfAction = Time.time + player.Values.Get(PlayerParam.TobascoDuration);
            var timeLastPlume = Time.time;
            var plumeTimer = 0.2f;

            while( timeOfAction > Time.time && active )
            {
                if ( timeLastPlume + plumeTimer <= Time.time )
                {
                    yield return null;
                    continue;
                }
                yield return null;
            }
            // The half-second PLUME_TIME wait lets the flame plume finish before the item is
            // removed and the object destroyed.
            yield return new WaitForSeconds( PLUME_TIME );
            player.RemoveActiveItem( this );
            // Only the photonView owner may call PhotonNetwork.Destroy; other clients receive the
            // destruction.
            if ( photonView.isMine )
                PhotonNetwork.Destroy(gameObject);
        }
        #endregion
    }
}
