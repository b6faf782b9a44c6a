/*
 * Moves a 2D player by hand instead of through the Rigidbody2D. Vertical position follows v =
 * startSpeed.y + gravity·t, where t is the time since the last impulse or landing. Horizontal
 * movement is applied by MoveUpdate. Trigger callbacks on the player's own collider land it on
 * platforms when it falls. A separate side trigger stops it at walls. onFloor, currentCollision,
 * insideCollider and walkIntoCollider hold the contact state between these callbacks, and Update
 * reads it. Awake must run before any movement, and Values must be assigned before the jump
 * methods are called.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Modifiers;
using DeadlyRun.UI.Game.Items;
using JetBrains.Annotations;
using UnityEngine;

namespace Base.Physics
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class PlayerPhysics : MonoBehaviour
    {
        /// <summary>
        /// This is the side trigger whose events Awake forwards. If it is unset, walls never block
        /// the player and CanRun stays true.
        /// </summary>
        [SerializeField]
        private FullBodyCollision leftRightCollision;

        private Collider2D leftRightCollider;
        /// <summary>
        /// Time.time of the last vertical impulse, landing or reset. Gravity's elapsed time is
        /// measured from here.
        /// </summary>
        private float verticalForceApplyTime;

        public Vector2 Velocity;
        private Transform cachedTransform;
        /// <summary>
        /// Only y is used: it is the vertical speed at verticalForceApplyTime.
        /// </summary>
        private Vector2 startSpeed;
        private Collider2D cachedCollider;
        /// <summary>
        /// The platform the player stands on. Enter and stay events ignore it until it fires exit.
        /// </summary>
        private Collider2D currentCollision;
        /// <summary>
        /// A platform entered while rising. Stay events skip it so the player can pass up through
        /// it.
        /// </summary>
        private Collider2D insideCollider;
        /// <summary>
        /// The wall the side trigger is pressed against. CanRun is false while this is set.
        /// </summary>
        private Collider2D walkIntoCollider;
        private bool onFloor;
        private bool madeDoubleJump;
        private bool canDoubleJump;

        /// <summary>
        /// Starting with an empty handler means the event is never null.
        /// </summary>
        public event Action<PlatformLevelItem> FellToPlatform = a => { };

        public bool OnFloor
        {
            get { return onFloor; }
        }

        public bool CanJump
        {
            get
            {
                var lineCastStart = transform.position + Vector3.down * 0.01f;
                // Example: when falling at Velocity.y = -10 with deltaTime 0.02, the distance
                // grows to 0.15 + 0.2 = 0.35.
                var distance = 0.15f;
                //Lets predict one frame forward, so player will feel better fall reaction
                distance -= Velocity.y * Time.deltaTime * 1f;
                var boxSize = new Vector2(1.2f, 0.01f);
                // A thin 1.2-wide box is cast down from just below the pivot, and it hits only the
                // "platform" layer.
                var result = UnityEngine.Physics2D.BoxCast(lineCastStart, boxSize, 0f, Vector3.down, distance, 1 << LayerMask.NameToLayer("platform"));
                // This only draws the cast span in the Scene view for one second and has no effect
                // on the result.
                Debug.DrawLine(lineCastStart, lineCastStart + Vector3.down * (distance + boxSize.y), Color.yellow, 1f);
                return result.collider != null;
            }
        }

        public bool CanDoubleJump
        {
            get
            {
                return false;
            }
            private set { canDoubleJump = value; }
        }

        public bool CanRun
        {
            get { return walkIntoCollider == null; }
        }

        public PlayerValues Values { get; set; }

        public void MakeJump(bool canDouble)
        {
            // The first push uses the unmodified base jump value. ContinueJump then adds the
            // modified value while the jump continues.
            ApplyForce(new Vector2(0f, Values.GetBase(PlayerParam.Jump)));
            CanDoubleJump = canDouble;
        }

        public void ContinueJump()
        {
            // Adds per-second jump strength scaled by the frame time. For example, Jump 20 at
            // deltaTime 0.02 adds 0.4 to startSpeed.y, which lengthens the ascent.
            AddForce(new Vector2(0f, Values.Get(PlayerParam.Jump) * Time.deltaTime));
        }

        public void MakeDoubleJump()
        {
            // The double jump pushes with 90% of the base value, so a base of 20 gives 18.
            ApplyForce(new Vector2(0f, Values.GetBase(PlayerParam.Jump)) * 0.9f);

            //Disable anything related to the double jump
            CanDoubleJump = false;
            madeDoubleJump = true;
        }

        public virtual void ApplyForce(Vector2 force)
        {
            // Only the y component counts, and a zero y does nothing. Otherwise the previous
            // vertical speed is replaced and the gravity clock restarts.
            if (force.y != 0.0f)
            {
                startSpeed.y = force.y;
                verticalForceApplyTime = Time.time;
                UpdateVelocity();
            }
        }

        public virtual void AddForce(Vector2 force)
        {
            // Unlike ApplyForce, the gravity clock keeps running, so the boost adds to the current
            // trajectory.
            startSpeed.y += force.y;
        }

        public virtual void OnTriggerEnter2D(Collider2D otherCollider)
        {
            // A platform already being stood on is not checked again.
            if (currentCollision == otherCollider)
            {
                return;
            }

            // Unity's bool conversion on an Object is false when the component is missing.
            var isPassableItem = otherCollider.GetComponent<PlatformLevelItem>();

            if (isPassableItem)
            {
                CheckPlatformColisions(otherCollider);
            }
        }

        public virtual void OnTriggerStay2D(Collider2D otherCollider)
        {
            if (currentCollision == otherCollider)
            {
                return;
            }

            var isPassableItem = otherCollider.GetComponent<PlatformLevelItem>();

            if (isPassableItem)
            {
                // A platform being passed through from below must not snap the player onto it
                // partway.
                if (otherCollider == insideCollider)
                {
                    return;
                }

                CheckPlatformColisions(otherCollider);
            }
        }

        public virtual void OnTriggerExit2D(Collider2D otherCollider)
        {
            var isPassableItem = otherCollider.GetComponent<PlatformLevelItem>();

            if (isPassableItem)
            {
                // Clearing this lets the same platform be landed on when it is met again.
                if (insideCollider == otherCollider)
                {
                    insideCollider = null;
                }

                // Leaving the platform that was being stood on makes Update apply gravity again.
                if (otherCollider == currentCollision)
                {
                    onFloor = false;
                    currentCollision = null;
                }
            }
        }

        public void Reset()
        {
            verticalForceApplyTime = Time.time;
            Velocity = Vector2.zero;
            startSpeed = Vector2.zero;
        }

        protected virtual void UpdatePosition()
        {
            UpdateVelocity();

            // Velocity.x also moves the player here. This class only writes it in Reset.
            cachedTransform.position += new Vector3(Time.deltaTime * Velocity.x, Time.deltaTime * Velocity.y);
        }

        private void UpdateVelocity()
        {
            // Example: startSpeed.y 10 and gravity -9.81, half a second after the jump, give 10 -
            // 4.905 = 5.095.
            Velocity.y = startSpeed.y + UnityEngine.Physics2D.gravity.y * (Time.time - verticalForceApplyTime);
        }

        protected virtual void CheckPlatformColisions(Collider2D otherCollider)
        {
            // While rising, the player never lands; the platform is only remembered as passed
            // into.
            if (Velocity.y > 0f)
            {
                insideCollider = otherCollider;
            }
            else if (Velocity.y <= 0f && cachedCollider.bounds.min.y < otherCollider.bounds.max.y)
            {
                // Landing also needs the player's right edge to be past the platform's left edge
                // by more than Physics2D.minPenetrationForPenalty.
                if (cachedCollider.bounds.max.x - otherCollider.bounds.min.x > UnityEngine.Physics2D.minPenetrationForPenalty)
                {
                    // Snaps the player's bottom onto the platform's top. For example, a top of 2.0
                    // and a bottom of 1.8 move the player up by 0.2.
                    cachedTransform.Translate(0, otherCollider.bounds.max.y - cachedCollider.bounds.min.y, 0);

                    currentCollision = otherCollider;
                    // Clears both the speed and the clock, so no gravity built up during the fall
                    // carries over.
                    ResetVerticalVelocity();
                    onFloor = true;

                    OnFellToPlatform(otherCollider.GetComponent<PlatformLevelItem>());
                }
            }
        }

        private void CheckRightPlatform(Collider2D otherCollider)
        {
            // This holds when the side collider's right edge has entered the platform's left edge
            // from the left.
            bool maxOverlapsMinX = leftRightCollider.bounds.max.x > otherCollider.bounds.min.x &&
                                   leftRightCollider.bounds.min.x < otherCollider.bounds.min.x;
            bool minInsideVertical = leftRightCollider.bounds.min.y < otherCollider.bounds.max.y;

            if (maxOverlapsMinX && minInsideVertical)
            {
                var levelItem = otherCollider.GetComponent<PlatformLevelItem>();

                if (levelItem && levelItem.IsWall)
                {
                    walkIntoCollider = otherCollider;
                    // Pushes back by the overlap minus 0.1. An overlap of 0.3 moves the player
                    // left 0.2, and the 0.1 still overlapping keeps the contact so exit does not
                    // fire.
                    cachedTransform.Translate(-(leftRightCollider.bounds.max.x - otherCollider.bounds.min.x) + 0.1f, 0, 0);
                }
                else
                {
                    //Keep fast forward
                }
            }
        }

        private void OnFellToPlatform(PlatformLevelItem levelItem)
        {
            // Landing clears the double jump state so a new jump sequence can start.
            CanDoubleJump = false;
            madeDoubleJump = false;
            FellToPlatform?.Invoke(levelItem);
        }

        private void ResetVerticalVelocity()
        {
            Velocity.y = 0f;
            startSpeed = Vector2.zero;
            verticalForceApplyTime = Time.time;
        }

        [UsedImplicitly]
        protected void Update()
        {
            // On the floor, position changes only once a jump has set a positive startSpeed.y.
            if (!onFloor || startSpeed.y > 0)
            {
                UpdatePosition();
            }

            if (onFloor)
            {
                // Keeping the clock at "now" while grounded means that walking off an edge starts
                // the fall from zero elapsed time.
                verticalForceApplyTime = Time.time;
            }
        }

        [UsedImplicitly]
        void Awake()
        {
            startSpeed = Vector2.zero;
            // A Collider2D is expected on this object. RequireComponent only guarantees the
            // Rigidbody2D.
            cachedCollider = GetComponent<Collider2D>();
            verticalForceApplyTime = Time.time;
            cachedTransform = GetComponent<Transform>();

            if (leftRightCollision)
            {
                leftRightCollision.OnTriggerEnter += LeftRightCollisionOnOnTriggerEnter;
                leftRightCollision.OnTrigerExit += LeftRightCollisionOnOnTrigerExit;
                leftRightCollision.OnTriggerStay += LeftRightCollisionOnOnTriggerStay;
                leftRightCollider = leftRightCollision.GetComponent<Collider2D>();
            }
        }

        private void LeftRightCollisionOnOnTriggerEnter(Collider2D otherCollider)
        {
            var isPassableItem = otherCollider.GetComponent<PlatformLevelItem>();

            if (isPassableItem)
            {
                CheckRightPlatform(otherCollider);
            }
        }

        private void LeftRightCollisionOnOnTriggerStay(Collider2D otherCollider)
        {
            var isPassableItem = otherCollider.GetComponent<PlatformLevelItem>();

            if (isPassableItem)
            {
                CheckRightPlatform(otherCollider);
            }
        }

        private void LeftRightCollisionOnOnTrigerExit(Collider2D otherCollider)
        {
            // Leaving the wall makes CanRun true again.
            if (otherCollider == walkIntoCollider)
            {
                walkIntoCollider = null;
            }
        }

        public void MoveUpdate(float currentHorizontalSpeed)
        {
            // Horizontal speed comes from the caller in units per second and does not pass through
            // Velocity.
            transform.position += new Vector3(currentHorizontalSpeed * Time.deltaTime, 0f);
        }
    }
}
