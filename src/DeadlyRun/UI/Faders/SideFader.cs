/*
 * Slides up to two optional UI objects in from, or out to, opposite sides. The first FadeIn
 * records each object's local position, and every FadeIn restores it before sliding.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    public class SideFader : GuiFader
    {
        [SerializeField] [CanBeNull] [UsedImplicitly] [EditorAssigned]
        private GameObject slideFromLeft;

        [SerializeField] [CanBeNull] [UsedImplicitly] [EditorAssigned]
        private GameObject slideFromRight;

        /// <summary>
        /// The left offset is negated when used, so positive values on both send the objects to
        /// opposite sides.
        /// </summary>
        public float LeftOffset = 1000;
        public float RightOffset = 1000;

        private Vector3 rightPosition;
        private Vector3 leftPosition;

        private bool initialized;

        /// <summary>
        /// Runs once, so a later fade never records a position the object has already been moved
        /// to.
        /// </summary>
        private void Init()
        {
            if (slideFromRight != null) rightPosition = slideFromRight.transform.localPosition;
            if (slideFromLeft != null) leftPosition = slideFromLeft.transform.localPosition;

            initialized = true;
        }

        public override void FadeIn()
        {
            if (!initialized) Init();
            if (slideFromRight != null)
            {
                // Restoring first makes each fade-in start from the recorded layout, wherever an
                // earlier fade-out left it.
                slideFromRight.transform.localPosition = rightPosition;
                SlideFrom(slideFromRight.transform, RightOffset);
            }

            if (slideFromLeft != null)
            {
                slideFromLeft.transform.localPosition = leftPosition;
                SlideFrom(slideFromLeft.transform, -LeftOffset);
            }
        }

        public override void FadeOut(Action onFinished = null)
        {
            if (slideFromRight != null)
                SlideTo(slideFromRight.transform, RightOffset, onFinished);

            if (slideFromLeft != null)
                SlideTo(slideFromLeft.transform, -LeftOffset, onFinished);
        }
    }
}
