/*
 * A networked UFO power-up that flies from its user toward the runner furthest ahead, grabs them
 * in a beam and carries them for the UfoDuration player value. Only the client that owns the
 * photonView makes decisions: it picks the first target, and while the UFO follows it retargets
 * every frame to the race leader. It shares these choices through the StartUfo and ChangeTarget
 * RPCs. Every client runs the FlyUpdate flight, and trigger contacts with the current target call
 * ProcessHit. ProcessHit either hangs the target through ReleasePlayer or knocks a shielded or
 * finished runner down. Both paths end in FlyAway, which lifts the UFO and destroys it on the
 * owning client.
 */
using System;
using System.Collections;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using DeadlyRun.UI.Game;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    public class UfoWeapon : Weapon, ITargetedWeapon, IDamagingWeapon
    {
        /// <summary>
        /// Minimum height above GameSceneController.LevelFloorY for the appear path points; also
        /// the upward start offset.
        /// </summary>
        private const float POSITION_OVER_FLOR = 5.0f;


        public event Action<int, int, PlayerItemType> HitPlayer = delegate { };
        public event Action BecameNotDangerous = delegate { };
        public event Action BecameVisible = delegate { };
        /// <summary>
        /// During the chase, currentSpeed is tweened from StartSpeed to MaxSpeed over one second;
        /// the follow tweens and ETA read it.
        /// </summary>
        const float StartSpeed = 3f;
        const float MaxSpeed = 12f;
        Tweener appearTween;
        float currentSpeed = StartSpeed;
        [SerializeField] UfoSound sound;
        [SerializeField] SpriteRenderer[] coneSprites;

        /// <summary>
        /// Handle of FlyUpdate; StopFlyCoroutine cancels it to stop the chase.
        /// </summary>
        Coroutine<bool> flyCoroutine;
        Transform followTarget;
        float HangingTime;

        /// <summary>
        /// Set only once the chase starts, so contacts during the appear flight are ignored.
        /// </summary>
        bool isFollowing;
        [SerializeField] Animator UFOFxAnimator;

        /// <summary>
        /// Set by the first ProcessHit; blocks further hits and is required for Dance.
        /// </summary>
        bool wasActivated;

        float yOffset;

        public Vector3 Position => transform.position;

        /// <summary>
        /// Distance to the target divided by the current speed; for example, 24 units at speed 12
        /// gives 2 seconds. Needs followTarget, so it is meaningful only after StartUfo.
        /// </summary>
        public float ETA
        {
            get
            {
                return (transform.position - followTarget.position).magnitude / currentSpeed;
            }
        }

        public string Name
        {
            get { return "UFO"; }
        }
        public override PlayerItemType Type
        {
            get { return PlayerItemType.Ufo; }
        }


        #region UNITY_EVENTS

        [UsedImplicitly]
        private void Awake()
        {
            // The UFO hovers this far above its target; a collider 2 units tall gives 1.2.
            yOffset = GetComponent<BoxCollider2D>().size.y * 0.6f;
        }

        #endregion

        public override void InternalUse( PlayerController player )
        {
            base.InternalUse( player );
            LookForTarget();
        }

        public void Dance()
        {
            if(wasActivated)
            {
                UFOFxAnimator.SetTrigger( "DiscoRayOfDeath" );
            }
        }

        /// <summary>
        /// Runs only on the owning client. When FindFirstPlayerTransform finds no one else ahead,
        /// the id 0 is sent as the target.
        /// </summary>
        private void LookForTarget()
        {
            if(photonView.isMine)
            {
                var playerTransform = FindFirstPlayerTransform( owner.transform );
                photonView.RPC( "StartUfo", PhotonTargets.All, playerTransform?.GetComponent<PhotonView>().viewID ?? 0, owner.GetComponent<PhotonView>().viewID );
            }
        }

        [PunRPC]
        void StartUfo( int photonViewIdOfTarget, int ownerViewId )
        {
            followTarget = GetTargetByViewId(photonViewIdOfTarget);
            owner = GetTargetByViewId(ownerViewId).GetComponent<PlayerController>();

            HangingTime = owner.Values.Get(PlayerParam.UfoDuration);
            // The UFO appears 4 units ahead of and 5 units above its user.
            var startingPoint = owner.position + new Vector3(4f, POSITION_OVER_FLOR);

            transform.position = startingPoint;
            // The Coroutine<bool> handle is what lets StopFlyCoroutine cancel the chase later.
            flyCoroutine = this.StartCoroutine<bool>( FlyUpdate() );

            sound.PlayStart();
        }

        #region COROUTINES

        /// <summary>
        /// Appear phase: over one second the UFO scales from 0 to 1 while moving along a
        /// Catmull-Rom curve. The curve runs from its spawn point through a point 3 above the user
        /// to one 3 ahead and 2 above. Both points are shifted ahead by the user's horizontal speed
        /// times one second.
        /// </summary>
        IEnumerator FlyUpdate()
        {
            var appearTime = 1f;
            
            transform.localScale = Vector3.zero;
            transform.DOScale( 1f, appearTime );
            var middlePoint = owner.transform.position + new Vector3( 0, 3f)  + new Vector3( owner.CurrentSpeed.x, 0f ) * appearTime;
	    // Keeps the curve clear of the floor; with the floor at 0 and the user at y 1, the middle
	    // point's y of 4 is raised to 5.
	    if (middlePoint.y - GameSceneController.Instance.LevelFloorY < POSITION_OVER_FLOR) 
		    middlePoint.y = GameSceneController.Instance.LevelFloorY + POSITION_OVER_FLOR;
            var endPoint = owner.transform.position + new Vector3(3f, 2f) + new Vector3(owner.CurrentSpeed.x, 0f) * appearTime;
	    if (endPoint.y - GameSceneController.Instance.LevelFloorY < POSITION_OVER_FLOR) 
		    endPoint.y = GameSceneController.Instance.LevelFloorY + POSITION_OVER_FLOR;
            transform.DOPath( new[]{ transform.position, middlePoint, endPoint }, appearTime, PathType.CatmullRom, PathMode.Sidescroller2D);
           
            yield return new WaitForSeconds( appearTime );

            // Without a target the UFO leaves at once, without the 0.3 s delay.
            if ( followTarget == null)
            {
                StartCoroutine( FlyAway(wait: false) );
                yield break;
            }
            followTarget.GetComponent<PlayerController>().RegToLog( this );
            followTarget.GetComponent<PlayerController>().WarnPlayer( this );
            // Starts the speed ramp; SetCurrentSpeed receives each value, so the follow tweens
            // speed up over the first second.
            var speedTween = DOVirtual.Float( StartSpeed, MaxSpeed, 1, SetCurrentSpeed );
            appearTween = transform.DOMove(followTarget.position, currentSpeed, false).SetSpeedBased(true);
            isFollowing = true;

            // This loop never exits by itself; it runs until StopFlyCoroutine cancels the
            // coroutine.
            while ( true )
            {
                if ( photonView.isMine)
                {
                    // With no current leader, the leader falls back to the user, so the UFO can be
                    // sent back toward them.
                    var leader = GameSceneController.Instance.Race.CurrentLeader();
                    
                    if ( leader == null )
                    {
                        leader = owner;
                    }

                    var targetId = followTarget.GetComponent<PhotonView>().viewID;
                    var leaderId = leader.GetComponent<PhotonView>().viewID;
                    
                    // The retarget RPC goes out only when the leader changes, so it is not sent
                    // every frame.
                    if (targetId != leaderId)
                    {
                        photonView.RPC( "ChangeTarget", PhotonTargets.All, leaderId );
                        leader.GetComponent<PlayerController>().RegToLog( this );
                    }
                }

                var overTargetPoint =
                    new Vector3( followTarget.position.x, followTarget.position.y + yOffset, 0 );
                
                // While the move tween runs, its end is changed to the target's new position.
                // snapStartValue restarts it from where the UFO is now. A new tween is created
                // once the old one has finished.
                if ( appearTween.IsActive() )
                {
                    appearTween.ChangeEndValue( overTargetPoint, currentSpeed, snapStartValue: true ).SetSpeedBased(true);
                }
                else
                {
                    appearTween = transform.DOMove( overTargetPoint, currentSpeed, false ).SetSpeedBased(true);
                }
                
                yield return null;
            }
            
        }
        
        void SetCurrentSpeed( float val )
        {
            currentSpeed = val;
        }

        [PunRPC]
        public void ChangeTarget( int photonViewIdOfTarget )
        {
            followTarget = GetTargetByViewId(photonViewIdOfTarget).transform;
        }


        /// <summary>
        /// Kills running tweens without completing them, fades the beam cones out, and rises to y
        /// 30 over 5 seconds. On completion, the owning client destroys the object.
        /// </summary>
        IEnumerator FlyAway( bool wait = true )
        {
            if ( wait )
            {
                yield return new WaitForSeconds( .3f );
            }

            transform.DOKill( false ); //completion = false discart that movement.

            AnimateSprites( new Color( 255f, 255f, 255f, 0f ) );
            var finalPosition = new Vector3(transform.position.x, 30, 0);
            transform.DOMove( finalPosition, 5f, false ).OnComplete( DestroySelfAfterFlyAway );
            sound.PlayAway();
        }

        void DestroySelfAfterFlyAway()
        {
            if ( photonView.isMine )
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Holds the caught player under the UFO for HangingTime. Physics and control are off, and
        /// the player is parented to the UFO so they ride its sway tweens. For HangingTime 3:
        /// pulled 3 units below in 1 s, beam ends and fly-away starts at 2.8 s, player released at
        /// 3 s.
        /// </summary>
        IEnumerator ReleasePlayer( PlayerController player )
        {
            var timeOfAction = Time.time + HangingTime;
            var timeOfHangAkceration = Time.time + HangingTime - .2f;
            player.SetPhysicsEnabled( false );
            player.HandleCommand( new DisableCommand() );
            // Clearing the parent first, with world positions kept, detaches the player from
            // anything they were attached to before being attached to the UFO.
            player.transform.SetParent( null, true );
            player.transform.SetParent( transform, true );
            player.transform.DOLocalMove( new Vector3( 0, -3 ), HangingTime / 3 );
            // The two looping relative tweens combine into a sway on x and a bob on y; DOKill
            // later stops them.
            transform.DOBlendableLocalMoveBy( new Vector3( 0.5f, 0f ), 0.8f ).SetLoops( -1, LoopType.Yoyo ).SetEase( Ease.InOutSine );
            transform.DOBlendableLocalMoveBy( new Vector3( 0f, 0.3f ), 1f ).SetLoops( -1, LoopType.Yoyo ).SetEase( Ease.InOutSine );
            if ( photonView.isMine )
            {
                var positionToSet = transform.position + new Vector3 (0, 2.5f);
                 photonView.RPC( "SyncUfoHangPosition",PhotonTargets.All, positionToSet );
            }
            // Both waits end early if the player is destroyed or no longer a child of the UFO.
            // Scale is forced to one each frame while the player is attached.
            while ( timeOfHangAkceration > Time.time )
            {
                if ( !player || player.transform.parent != transform )
                {
                    break;
                }
                player.transform.localScale = Vector3.one;
                yield return null;
            }
            
            UFOFxAnimator.SetTrigger("EndRayOfDeath");
            StartCoroutine( FlyAway() );

            while ( timeOfAction > Time.time )
            {
                if ( !player || player.transform.parent != transform )
                {
                    break;
                }
                player.transform.localScale = Vector3.one;
                yield return null;
            }

            // Stops the UFO's tweens before the player is let go.
            transform.DOKill( false );

            // Only a player still attached gets physics, rotation, scale and running back.
            if ( player != null && player.transform.parent == transform )
            {
                player.transform.SetParent( null, true );
                player.SetPhysicsEnabled( true );
                player.ResetRotationAndScale();
                player.HandleCommand( new RunCommand() );
            }
        }

        [PunRPC]
        void SyncUfoHangPosition( Vector3 position )
        {
            // A relative, blendable move, so it combines with the sway tweens instead of replacing
            // them.
            transform.DOBlendableMoveBy( position - transform.position, .5f ).SetEase( Ease.InOutSine );
        }
        
        #endregion

        #region LOGIC

        /// <summary>
        /// Returns the runner with the largest x that is not in FinishState, or null if that runner
        /// is the user. With the user at 50, another at 40 and a finished one at 60, the user wins
        /// and null is returned.
        /// </summary>
        Transform FindFirstPlayerTransform( Transform ownerTransform )
        {
            var playersControllers = FindObjectsOfType<PlayerController>();
            var playersTransforms = new Transform[playersControllers.Length];

            for ( var i = 0; i < playersControllers.Length; i++ )
            {
                playersTransforms[i] = playersControllers[i].transform;
            }

            Transform result = null;
            for ( var i = 0; i < playersTransforms.Length; i++ )
            {
                if ( result == null || playersTransforms[i].position.x > result.position.x )
                {
                    if(playersControllers[i].CurrentState.StateType != StateType.FinishState)
                    {
                        result = playersTransforms[i];
                    }
                }
            }
            
            return result == ownerTransform ? null : result;
        }
        #endregion
        
        #region UFO APPEARANCE
        
        void AnimateSprites( Color color )
        {
            foreach ( var t in coneSprites )
            {
                t.DOColor( color, 0.3f );
            }
        }

        #endregion

        #region HITS

        /// <summary>
        /// Stay as well as enter, so a target already overlapping when the chase begins is still
        /// caught.
        /// </summary>
        public void OnTriggerEnter2D( Collider2D otherCollider )
        {
            OnCollide( otherCollider );
        }

        public void OnTriggerStay2D( Collider2D otherCollider )
        {
            OnCollide( otherCollider );
        }

        /// <summary>
        /// Only the current followTarget counts, only during the chase, and only once.
        /// </summary>
        void OnCollide( Collider2D otherCollider )
        {
            if ( wasActivated || !isFollowing )
            {
                return;
            }

            var player = otherCollider.GetComponent<PlayerController>();
            if ( !player ) 
            {
                return;
            }
            
            if ( player.transform != followTarget )
            {
                 return;
            }
            
            ProcessHit( player );
        }

        void ProcessHit( PlayerController player )
        {
            // Listeners are told the UFO is harmless before either outcome is applied.
            BecameNotDangerous();

            // Unshielded runners still racing are caught. Ending the chase first keeps FlyUpdate
            // from steering the UFO away while ReleasePlayer holds the player.
            if ( !player.HasShield && player.CurrentState.StateType != StateType.FinishState )
            {
                player.HandleCommand( new HangCommand() );
                HitPlayer( owner.photonView.viewID, player.photonView.viewID, Type );
                AnimateSprites( Color.white );
                UFOFxAnimator.SetTrigger("StartRayOfDeath");
                sound.PlayCatch();
                StopFlyCoroutine();

                StartCoroutine( ReleasePlayer( player ) );
            }
            else
            {
                // A shielded or finished runner is knocked down instead. The chase stops after one
                // second, and the beam plays briefly while FlyAway starts after its 0.3 s wait.
                player.HandleCommand( new FallCommand( false ) );
                AnimateSprites( Color.white );

                DOVirtual.DelayedCall( 1.0f, StopFlyCoroutine, false );
                UFOFxAnimator.SetTrigger("StartRayOfDeath");
                UFOFxAnimator.SetTrigger("EndRayOfDeath");

                StartCoroutine( FlyAway() );
            }

            wasActivated = true;
        }

        void StopFlyCoroutine()
        {
            if ( flyCoroutine != null )
            {
                flyCoroutine.Cancel();
                flyCoroutine = null;
            }
        }

        public override void OnHittedWith( PlayerController player )
        {
        }

        public override void OnInteractWithPlayer( PlayerController player )
        {
        }

        /// <summary>
        /// Listeners also hear BecameNotDangerous on destruction, even when no hit happened; after
        /// a hit they receive it a second time.
        /// </summary>
        private void OnDestroy()
        {
            BecameNotDangerous();
        }

        #endregion
    }
}
