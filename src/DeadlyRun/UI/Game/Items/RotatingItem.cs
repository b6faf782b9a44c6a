/*
 * Rotates an object around Z by Angle over Duration with a curve, looping endlessly from the
 * rotation it had in Awake.
 */
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    public class RotatingItem : MonoBehaviour
    {
        public AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);
        public float Angle;
        public float Duration;
        public LoopType LoopType;
        private Quaternion startRotation;

        private void Awake()
        {
            this.startRotation = this.transform.rotation;
        }

        private void Start()
        {
            this.DoRotate();
        }

        private void DoRotate()
        {
            // Kills earlier tweens and resets to the saved rotation before starting, so repeat
            // calls do not stack rotations. With LoopType Yoyo the object swings back; with
            // Incremental it keeps turning.
            this.transform.DOKill();
            this.transform.rotation = this.startRotation;
            this.transform.DOBlendableRotateBy(new Vector3(0, 0, this.Angle), this.Duration, RotateMode.LocalAxisAdd).SetEase(this.Curve).SetLoops(-1, this.LoopType);
        }
    }
}
