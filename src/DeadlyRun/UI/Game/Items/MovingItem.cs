/*
 * Moves an object by MovingOffset over MovingDuration with a curve and an endless loop, and can
 * roll it as it goes. Awake starts the motion locally on each client. Activate restarts it on all
 * clients by RPC and stores the current settings. In the editor, Update restarts the motion when
 * the owner changes those settings after activation.
 */
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    [RequireComponent(typeof(PhotonView))]
    internal class MovingItem : Photon.MonoBehaviour
    {
        public bool ShouldRotate;
        public Vector2 MovingOffset;
        public float MovingDuration;
        public AnimationCurve MoveCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public LoopType LoopType;

        public float Radius;

        /// <summary>
        /// A snapshot of the settings taken in Activate. Update compares against it to detect
        /// edits.
        /// </summary>
        private bool prevShouldRotate;
        private Vector2 prevMovingOffset;
        private float prevMovingDuration;
        private AnimationCurve prevMoveCurve;
        private LoopType prevLoopType;
        private float prevRadius;
        private bool isActivated;

        /// <summary>
        /// The world position saved in Awake. Every restart snaps back to this point.
        /// </summary>
        private Vector2 startPosition;

        private float circumference;

        private void Awake()
        {
            this.startPosition = this.transform.position;
            this.StartMoving();
        }

        public void Activate()
        {
            // Each client runs StartMoving with its own field values, so the RPC only keeps the
            // restart times in step.
            this.photonView.RPC("StartMoving", PhotonTargets.All);
            this.isActivated = true;
            this.prevMovingDuration = this.MovingDuration;
            this.prevMovingOffset = this.MovingOffset;
            this.prevLoopType = this.LoopType;
            this.prevMoveCurve = this.MoveCurve;
            this.prevShouldRotate = this.ShouldRotate;
            this.prevRadius = this.Radius;
        }

        [PunRPC]
        private void StartMoving()
        {
            // The rotation turns the travel distance into whole turns of a circle with this
            // radius. With Radius 0.5, the circumference is about 3.14. An offset of (3.14, 0)
            // then gives one full 360° turn per leg.
            this.circumference = this.Radius * Mathf.PI * 2;
            // Kills earlier tweens so that restarts do not stack movements, then resets position
            // and rotation so every client starts from the same pose.
            this.transform.DOKill();
            this.transform.position = this.startPosition;
            this.transform.rotation = Quaternion.identity;
            if (this.ShouldRotate)
            {
                // Negative Z turns clockwise, which is a roll to the right for a positive x
                // offset; a negative x offset rolls the other way.
                this.transform.DOBlendableRotateBy(new Vector3(0, 0, -Mathf.Sign(this.MovingOffset.x) * this.MovingOffset.magnitude / this.circumference * 360), this.MovingDuration, RotateMode.LocalAxisAdd)
                            .SetEase(
                                this.MoveCurve)
                            .SetLoops(-1, this.LoopType);
            }

            this.transform.DOMove(this.startPosition + this.MovingOffset, this.MovingDuration).SetEase(this.MoveCurve).SetLoops(-1, this.LoopType);
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [JetBrains.Annotations.UsedImplicitlyAttribute]
        private void Update()
        {
            // Only the owner, and only after Activate, checks for edits.
            if (!this.photonView.isMine || !this.isActivated)
            {
                return;
            }

            if (this.MoveCurve != this.prevMoveCurve || this.LoopType != this.prevLoopType || this.MovingDuration != this.prevMovingDuration ||
                this.MovingOffset != this.prevMovingOffset || this.ShouldRotate != this.prevShouldRotate || this.Radius != this.prevRadius)
            {
                this.Activate();
                // In offline mode there are no other clients, so the warning only applies online.
                if (!PhotonNetwork.offlineMode)
                {
                    Debug.LogWarning("Changed values would NOT sync between different clients");
                }
            }
        }

        private void DrawGizmos()
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawLine(this.startPosition, this.startPosition + this.MovingOffset);
        }
    }
}
