/*
 * Shows a reward panel, optionally sliding the whole panel in from the side, and raises its image
 * from below after a 0.2 s delay. On hide it slides out when slide is set. Otherwise it stays
 * visible and only waits one second before calling back.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Faders
{
    public class RewardFader : GuiFader
    {
        [SerializeField]
        [EditorAssigned]
        private bool slide = true;

        [SerializeField]
        [EditorAssigned]
        private Image image;

        public override void FadeIn()
        {
            if (slide)
            {
                SlideFrom(transform);
            }

            // The start height is 300 below the fader's own local y, not the image's, and From()
            // eases the image from there to its current position.
            image.transform.DOLocalMoveY(transform.localPosition.y - 300f, 0.4f)
                 .SetDelay(0.2f)
                 .SetEase(Ease.OutQuart)
                 .From();
        }

        public override void FadeOut(Action onFinished = null)
        {
            if (slide)
            {
                SlideTo(transform, onFinished: onFinished);
            }
            else
            {
                // The third argument makes the one-second wait ignore Time.timeScale.
                DOVirtual.DelayedCall(1f, () =>
                {
                    onFinished?.Invoke();
                }, true);
            }
        }
    }
}
